/*
 * Collects named placeholders for a type template through the ExpressionWriter interface. Each
 * AddPlaceholder overload validates its arguments and appends one replacement to an ordered list,
 * and repeated placeholders are kept. The caller reads the list afterwards through Placeholders to
 * decide which entries the template actually uses. IMetadataBag arguments are dispatched by their
 * runtime kind, and string type names become TemplateConfig entries that carry any resolver
 * sources passed with them.
 */
using System;
using System.Collections.Generic;
using App.Contracts;
using App.Reflection.Bindings;
using App.Reflection.Proxies;
using App.Sync;

namespace App.OpenApi
{
    internal class PlaceholderCollector : ExpressionWriter
    {
        private readonly List<IReplacement> placeholders = new List<IReplacement>();

        /// <summary>
        /// Returns the live list, not a copy, so entries added later appear when an earlier result
        /// is enumerated again.
        /// </summary>
        public IEnumerable<IReplacement> Placeholders() => placeholders;

        public ExpressionWriter AddPlaceholder(string placeholder, IMetadataBag type)
        {
            if (string.IsNullOrWhiteSpace(placeholder))
                throw new ArgumentException("Placeholder cannot be null or empty", nameof(placeholder));
            if (type == null)
                throw new ArgumentNullException(nameof(type));

            // Branch order matters here: a value that is both an IServiceSource and a
            // BindingContext is treated as a service source.
            if (type is IServiceSource serviceSource)
            {
                placeholders.Add(new IReplacement(placeholder, serviceSource));
            }
            else if (type is BindingContext context)
            {
                // For a binding context, only the class type of its type node is kept.
                WrappedType classType = context.GetTypeNode().ClassType;
                placeholders.Add(new IReplacement(placeholder, classType));
            }
            else if (type.Extensions?.ContainsKey("IsTypeReference") == true
                     && type.Extensions.TryGetValue("TypeName", out var typeNameObj)
                     && typeNameObj is string typeName)
            {
                // Refers to the type by name, importing the file that declares it when one is known.
                placeholders.Add(new TemplateConfig(placeholder, typeName, type is Codegen.Angular.TypeReferenceMetadata { Schema: not null } reference ? new[] { reference.Schema } : Array.Empty<IResolverSource>()));
            }
            else if (type.Extensions?.ContainsKey("IsUnionType") == true
                     && type.Extensions.TryGetValue("TypeName", out var unionNameObj)
                     && unionNameObj is string unionName)
            {
                // Union types carry only their name, and no resolver sources are attached.
                placeholders.Add(new TemplateConfig(placeholder, unionName, Array.Empty<IResolverSource>()));
            }
            else
            {
                // This branch is also reached when Extensions is null or lacks a string TypeName,
                // because the null-conditional checks then evaluate to false.
                throw new ArgumentException($"Unknown IType implementation: {type.GetType().Name}", nameof(type));
            }

            return this;
        }

        public ExpressionWriter AddPlaceholder(string placeholder, IServiceSource templateType)
        {
            if (string.IsNullOrWhiteSpace(placeholder))
                throw new ArgumentException("Placeholder cannot be null or empty", nameof(placeholder));
            if (templateType == null)
                throw new ArgumentNullException(nameof(templateType));

            placeholders.Add(new IReplacement(placeholder, templateType));
            return this;
        }

        public ExpressionWriter AddPlaceholder(string placeholder, Type type)
        {
            if (string.IsNullOrWhiteSpace(placeholder))
                throw new ArgumentException("Placeholder cannot be null or empty", nameof(placeholder));
            if (type == null)
                throw new ArgumentNullException(nameof(type));

            placeholders.Add(new IReplacement(placeholder, type));
            return this;
        }

        /// <summary>
        /// When called with no extra arguments, customFiles is an empty array.
        /// </summary>
        public ExpressionWriter AddPlaceholder(string placeholder, string typeName, params IResolverSource[] customFiles)
        {
            if (string.IsNullOrWhiteSpace(placeholder))
                throw new ArgumentException("Placeholder cannot be null or empty", nameof(placeholder));
            if (string.IsNullOrWhiteSpace(typeName))
                throw new ArgumentException("Type name cannot be null or empty", nameof(typeName));

            placeholders.Add(new TemplateConfig(placeholder, typeName, customFiles));
            return this;
        }
    }
}
