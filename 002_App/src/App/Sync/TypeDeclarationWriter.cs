/*
 * Renders the text of a type declaration from a CLR type. The body opens with the key provider's
 * declaration line. Enums get their members from the display namer. Other types list their own
 * declared properties, then the constructor signature built by the kind resolver, then any
 * additional members from the schema metadata. The body is built in its own builder because the
 * description, decorators and leading elements are placed before it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

using App.Contracts;
using App.Reflection.Proxies;

namespace App.Sync
{
    class TypeDeclarationWriter : ITypeLabelProvider
    {
        readonly ITypeDescriptionProvider descriptionProvider;
        readonly ITypePredicate typePredicate;
        readonly ITypeDisplayNamer displayNamer;
        readonly IKindResolver kindResolver;
        readonly ITypeInfoProvider typeInfoProvider;
        readonly ITypeKeyProvider keyProvider;
        readonly IPropertyLabeler propertyLabeler;
        readonly IDescriptorFormatter descriptorFormatter;

        public TypeDeclarationWriter(ITypeDescriptionProvider descriptionProvider, ITypePredicate typePredicate, ITypeDisplayNamer displayNamer, IKindResolver kindResolver, ITypeInfoProvider typeInfoProvider, ITypeKeyProvider keyProvider, IPropertyLabeler propertyLabeler, IDescriptorFormatter descriptorFormatter)
        {
            this.descriptionProvider = descriptionProvider;
            this.typePredicate = typePredicate;
            this.displayNamer = displayNamer;
            this.kindResolver = kindResolver;
            this.typeInfoProvider = typeInfoProvider;
            this.keyProvider = keyProvider;
            this.propertyLabeler = propertyLabeler;
            this.descriptorFormatter = descriptorFormatter;
        }

        /// <summary>
        /// Output order is the description, the schema decorators, the leading elements, then the
        /// body braces.
        /// </summary>
        public string WriteTypeDeclaration(Type type)
        {
            var metadata = typeInfoProvider.ResolveDefinition(type);

            var body = new StringBuilder();

            body.Append(keyProvider.WriteDeclaration(type));
            body.Append(" {");
            body.AppendLine();

            if (type.IsEnum)
            {
                body.Append(displayNamer.WriteMembers(type));
            }
            else
            {
                // A null constructor means no constructor line and no properties removed below.
                var constructor = kindResolver.BuildConstructor(type);

                IEnumerable<PropertyInfo> constructorProperties = constructor?.Properties ?? Array.Empty<PropertyInfo>();

                // Properties the constructor already covers are dropped by name. So are those
                // whose type the predicate excludes, and inherited ones, since DeclaringType must
                // equal the type itself.
                var properties = type.GetProperties()
                                     .Where(p => constructor == null || constructorProperties.All(o => o.Name != p.Name))
                                     .Where(p => !typePredicate.IsExcludedType(p.PropertyType))
                                     .Where(p => type == p.DeclaringType)
                                     .ToList();

                foreach (var property in properties)
                {
                    body.AppendLine(propertyLabeler.BuildPropertyDeclaration(type, property));
                }

                if (constructor != null)
                {
                    body.AppendLine(descriptorFormatter.FormatSignature(constructor.Signature, true, false));
                }
            }

            // Without schema metadata the body closes right after the properties and the
            // constructor.
            if (metadata != null && metadata.AdditionalMembers.Any())
            {
                foreach (var member in metadata.AdditionalMembers)
                {
                    body.AppendLine(descriptorFormatter.FormatSignature(member, true, false));
                }
            }

            body.AppendLine("}");

            var result = new StringBuilder();

            var leadingLines = new List<string>();

            // Leading elements are formatted before the description is requested, but written only
            // after the decorators.
            metadata?.LeadingElements.ForEach(o => leadingLines.Add(descriptorFormatter.FormatSignature(o, false, false)));

            var description = descriptionProvider.EmitInterface(type);

            if (!string.IsNullOrEmpty(description))
            {
                // Unlike decorators and leading lines, the description gets no added line break.
                result.Append(description);
            }

            metadata?.Decorators.ForEach(o => result.AppendLine(o));

            leadingLines.ForEach(o => result.AppendLine(o));

            result.Append(body);

            return result.ToString();
        }
    }
}
