/*
 * Writes the interface for a wrapper group's parent schema, with a generic parameter T standing
 * for the data field, and records the result in the shared ComponentsModel. EmitGroupInterface
 * configures T first, then adds the parent's remaining properties, with types chosen by
 * GetPropertyType and with names quoted when they are not plain identifiers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Abstractions;
using App.Documents;
using App.Reflection.Proxies;
using INameFormatter = Abstractions.INameFormatter;
using Codegen.Core;

namespace TypeScriptGeneration
{
    internal class OperationParameterEmitter : IModelFileWriter
    {
        private readonly ComponentsModel _context;
        private readonly INameFormatter _formatter;

        public OperationParameterEmitter(ComponentsModel context, INameFormatter formatter)
        {
            _context = context;
            _formatter = formatter;
        }

        /// <summary>
        /// Registers the result under type.FullReference in GroupDefinitions, GeneratedTypes and
        /// SourceTypes, so a later EmitType call for the same schema returns early.
        /// </summary>
        public void EmitGroupInterface(SchemaDefinition definition, PathEntry type,
            ParameterGroupFinder.ParameterGroup group, GeneratorOptions angularOptions)
        {
            string name = _formatter.FormatTagName(type.Name);
            Builders.Properties.SchemaDefinition value;
            definition
                .CreateInterface(name,
                    (ISchemaNode node)
                    => {
                        // With a typed data field and a name for it, T is mapped with a list
                        // property of that name; otherwise T is declared with no property, and the
                        // field is added below as an object.
                        if (group.HasTypedDataField &&
                            !string.IsNullOrEmpty(group.PropertyName))
                        {
                            node.Configure(
                                delegate(IRuleBuilder rules)
                                {
                                    rules.MapNamedType("T",
                                        delegate(IValueBuilder valueBuilder)
                                        {
                                            valueBuilder.AddListProperty(group.PropertyName, null);
                                        });
                                });
                        }
                        else
                        {
                            node.Configure(
                                delegate(IRuleBuilder rules)
                                {
                                    rules.MapNamedType("T", (string)null);
                                });
                        }

                        // Property handling runs only when the parent has properties, so a parent
                        // without them also gets no fallback object field.
                        if (type.ObjectInfo?.Properties != null)
                        {
                            node.Configure(
                                delegate(IParameterRuleBuilder properties)
                                {
                                    // The data field is excluded here because the T mapping above
                                    // already covers it when it is typed, and the fallback below
                                    // adds it when it is not.
                                    foreach (System.Collections.Generic.KeyValuePair
                                             <
                                                 string, Section> property in
                                             type.ObjectInfo.Properties.Where(x =>
                                                 x.Key !=
                                                 group.PropertyName)) // Skip the response type, it's already handled
                                    {
                                        // Each property's type comes from GetPropertyType, which
                                        // looks only at the section's Name.
                                        System.Type propertyType =
                                            this
                                                .GetPropertyType(property.Value);
                                        string variableName = property.Key;
                                        // Keys that cannot stand as bare names are wrapped in
                                        // single quotes, so "x-total" becomes 'x-total' and "2fa"
                                        // becomes '2fa'; the length check stops an empty key from
                                        // being indexed.
                                        if (property.Key.Contains('@') || property.Key.Contains('.') ||
                                            property.Key.Contains('-') ||
                                            property.Key.Contains(' ') ||
                                            property.Key.Contains('/') ||
                                            property.Key.Contains('\\') ||
                                            property.Key.Contains('*') ||
                                            (property.Key.Length > 0 && char.IsDigit(property.Key[0])))
                                        {
                                            variableName = '\'' + property.Key + '\'';
                                        }

                                        properties.AddProperty(propertyType, variableName, property.Value.IsNullable,
                                            false);
                                    }

                                    // Add the response data field only if no typed response
                                    if (!group.HasTypedDataField &&
                                        !string.IsNullOrEmpty(group.PropertyName))
                                    {
                                        // The fallback field is typed object and gets a null
                                        // nullability argument, unlike the schema-derived
                                        // properties above.
                                        properties.AddProperty(typeof(object),
                                            group.PropertyName, null, false);
                                    }
                                });
                        }
                    }, out value);
            _context.GroupDefinitions[type.FullReference] = value;
            _context.GeneratedTypes[type.FullReference] = value;
            _context.SourceTypes[type.FullReference] = type;
        }

        private System.Type GetPropertyType(Section property)
        {
            // The type is picked from the lowercased Name of the section: "Integer" and "number"
            // both give int, "array" gives object[], and a null Name or any other text gives
            // object.
            switch (property.Name?.ToLower())
            {
                case "string": return typeof(string);
                case "integer":
                case "number": return typeof(int);
                case "boolean": return typeof(bool);
                case "array": return typeof(object[]);
                default: return typeof(object);
            }
        }
    }
}
