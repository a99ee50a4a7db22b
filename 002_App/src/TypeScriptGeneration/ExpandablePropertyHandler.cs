using System;
using System.Collections.Generic;
using Abstractions;
using App.Documents;
using App.Reflection.Proxies;
using Microsoft.OpenApi;

namespace TypeScriptGeneration
{
    /// <summary>
    /// Strategy for processing expandable properties.
    /// Expandable properties can be expanded to full union or generated types or remain as string identifiers.
    /// </summary>
    internal class ExpandablePropertyHandler : IAliasUnionWriter
    {
        /// <summary>
        /// Delegate for converting type names to PascalCase.
        /// </summary>
        private readonly Func<string, string> _toPascalCase;

        /// <summary>
        /// Delegate for getting deleted type names.
        /// </summary>
        private readonly Func<string, string> _getDeletedTypeName;

        /// <summary>
        /// Delegate for checking if a type has a deleted variant.
        /// </summary>
        private readonly Func<string, bool> _hasDeletedType;

        /// <summary>
        /// Delegate for sanitizing type names.
        /// </summary>
        private readonly Func<string, string> _sanitizeTypeName;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpandablePropertyHandler"/> class.
        /// </summary>
        /// <param name="toPascalCase">Method to convert strings to PascalCase format.</param>
        /// <param name="getDeletedTypeName">Method to get the deleted variant name for a type.</param>
        /// <param name="hasDeletedType">Method to check if a type has a deleted variant.</param>
        /// <param name="sanitizeTypeName">Method to sanitize type names for TypeScript compatibility.</param>
        public ExpandablePropertyHandler(
            Func<string, string> toPascalCase,
            Func<string, string> getDeletedTypeName,
            Func<string, bool> hasDeletedType,
            Func<string, string> sanitizeTypeName
        )
        {
            // All four delegates are required; a null here fails at construction rather than
            // midway through writing a property.
            this._toPascalCase = toPascalCase ?? throw new ArgumentNullException(nameof(toPascalCase));
            this._getDeletedTypeName = getDeletedTypeName ?? throw new ArgumentNullException(nameof(getDeletedTypeName));
            this._hasDeletedType = hasDeletedType ?? throw new ArgumentNullException(nameof(hasDeletedType));
            this._sanitizeTypeName = sanitizeTypeName ?? throw new ArgumentNullException(nameof(sanitizeTypeName));
        }

        /// <summary>
        /// Determines whether this strategy can handle the specified schema property.
        /// </summary>
        /// <param name="property">The schema property to check.</param>
        /// <returns>True if the property is marked as expandable; otherwise, false.</returns>
        public bool CanHandle(Section property)
        {
            return property.IsExpandable;
        }

        /// <summary>
        /// Processes the schema property and writes the appropriate TypeScript property declaration to the output.
        /// </summary>
        /// <param name="output">The builder to write the property definition to.</param>
        /// <param name="propertyName">The name of the property being processed.</param>
        /// <param name="property">The schema property containing expandable type information.</param>
        /// <param name="generatedTypes">Collection of previously generated type references that can be referenced by this property.</param>
        /// <param name="unionTypes">Collection of union types with their names and union type information.</param>
        /// <param name="aliasTypes">Collection of alias types with their names and alias type information.</param>
        /// <param name="unionTypeReferences">Collection of union type references mapped by their names.</param>
        /// <param name="referencedUnionTypes">Collection to track which union types are being referenced by this property.</param>
        public void WriteExpandableProperty(
                IParameterRuleBuilder output,
                string propertyName,
                Section property,
                IDictionary<string, IMetadataBag> generatedTypes,
                IDictionary<string, (string, IResolverSource)> unionTypes,
                IDictionary<string, (string, IResolverSource)> aliasTypes,
                IDictionary<string, IMetadataBag> unionTypeReferences,
                HashSet<string> referencedUnionTypes)
        {
            // Check if the expandable field has resolved type information
            if (property.ResolvedType != null)
            {
                // Resolved type information wins over the plain name; a property with both is
                // never written from its name.
                this.WritePropertyForResolvedExpandableField(output, propertyName, property, generatedTypes, unionTypes, unionTypeReferences, referencedUnionTypes);
                return;
            }

            // Check if the expandable field has a name (likely referencing an entity)
            if (!string.IsNullOrEmpty(property.Name))
            {
                this.WritePropertyForExpandableStringField(output, propertyName, property, unionTypeReferences, referencedUnionTypes);
                return;
            }

            // Reached only when ResolvedType is null and Name is null or empty, so an expandable
            // property always has at least one of them.
            throw new InvalidOperationException($"Expandable property '{propertyName}' has no type information.");
        }

        /// <summary>
        /// Writes the property for an expandable field whose type information was resolved.
        /// </summary>
        /// <param name="output">The builder to write to.</param>
        /// <param name="propertyName">The name of the property being processed.</param>
        /// <param name="property">The schema property containing the resolved type information.</param>
        /// <param name="generatedTypes">Collection of previously generated type references.</param>
        /// <param name="unionTypes">Collection of union types with their names and union type information.</param>
        /// <param name="unionTypeReferences">Collection of union type references mapped by their names.</param>
        /// <param name="referencedUnionTypes">Collection to track which union types are being referenced.</param>
        private void WritePropertyForResolvedExpandableField(
            IParameterRuleBuilder output,
            string propertyName,
            Section property,
            IDictionary<string, IMetadataBag> generatedTypes,
            IDictionary<string, (string, IResolverSource)> unionTypes,
            IDictionary<string, IMetadataBag> unionTypeReferences,
            HashSet<string> referencedUnionTypes)
        {
            var typeInfo = property.ResolvedType;

            // Check if the expandable field resolved to a union type
            if (typeInfo.Info == SchemaKind.UnionType && !string.IsNullOrEmpty(typeInfo.FullReference) && unionTypes.ContainsKey(typeInfo.FullReference))
            {
                var unionType = unionTypes[typeInfo.FullReference];
                if (unionTypeReferences.ContainsKey(unionType.Item1))
                {
                    var unionTypeOutput = unionTypeReferences[unionType.Item1];
                    // Expandable unions are written without a leading "string |": the union output
                    // itself is used as the whole type.
                    output.AddTemplatedProperty(propertyName, "$unionType", w => w.WriteProperty("$unionType", unionTypeOutput), null, false);
                }
                else
                {
                    output.AddTemplatedProperty(propertyName, "$unionType", w => w.WriteProperty("$unionType", unionType.Item1, Array.Empty<IResolverSource>()), null, false);
                }
                referencedUnionTypes.Add(typeInfo.FullReference);
                return;
            }

            // Check if the expandable field resolved to a generated type
            if (!string.IsNullOrEmpty(typeInfo.FullReference) && generatedTypes.ContainsKey(typeInfo.FullReference))
            {
                var typeReference = generatedTypes[typeInfo.FullReference];
                // The deleted-variant lookup runs on the PascalCased Name, not on the FullReference
                // used to find the generated type.
                var generatedTypeName = this._toPascalCase(typeInfo.Name);
                var deletedTypeName = this._getDeletedTypeName(generatedTypeName);

                // With a deleted variant the type becomes three-way, for example an Order property
                // gives "string | Order | <deleted name>", meaning id, full object or deleted
                // object.
                if (this._hasDeletedType(deletedTypeName))
                {
                    output.AddTemplatedProperty(propertyName, "string | $type | $deleted", w =>
                    {
                        w.WriteProperty("$type", typeReference);
                        w.WriteProperty("$deleted", deletedTypeName, Array.Empty<IResolverSource>());
                    }, null, false);
                    return;
                }

                output.AddTemplatedProperty(propertyName, "string | $type", w => w.WriteProperty("$type", typeReference), null, false);
                return;
            }

            // Fallback: Write as string type with optional deleted variant
            var typeName = this._toPascalCase(typeInfo.Name);
            var fallbackDeletedTypeName = this._getDeletedTypeName(typeName);

            if (this._hasDeletedType(fallbackDeletedTypeName))
            {
                output.AddNamedProperty("string | " + typeName + " | " + fallbackDeletedTypeName, propertyName, null, false);
                return;
            }

            output.AddNamedProperty("string | " + typeName, propertyName, null, false);
        }

        /// <summary>
        /// Writes a union type or string type for expandable properties that are identified by name.
        /// </summary>
        /// <param name="output">The builder to write to.</param>
        /// <param name="propertyName">The name of the property being processed.</param>
        /// <param name="property">The schema property containing the name information.</param>
        /// <param name="unionTypeReferences">Collection of union type references mapped by their names.</param>
        /// <param name="referencedUnionTypes">Collection to track which union types are being referenced.</param>
        private void WritePropertyForExpandableStringField(
            IParameterRuleBuilder output,
            string propertyName,
            Section property,
            IDictionary<string, IMetadataBag> unionTypeReferences,
            HashSet<string> referencedUnionTypes)
        {
            // Lookup uses the sanitized name, and that sanitized form is also what gets recorded
            // as referenced.
            var sanitizedTypeName = this._sanitizeTypeName(property.Name);

            // Check if a union type reference exists for the expandable field
            if (unionTypeReferences.ContainsKey(sanitizedTypeName))
            {
                var unionTypeOutput = unionTypeReferences[sanitizedTypeName];
                output.AddTemplatedProperty(propertyName, "$unionType", w => w.WriteProperty("$unionType", unionTypeOutput), null, false);
                referencedUnionTypes.Add(sanitizedTypeName);
                return;
            }

            // Fallback: Write as string type with optional deleted variant
            var typeName = this._toPascalCase(property.Name);
            var deletedTypeName = this._getDeletedTypeName(typeName);

            if (this._hasDeletedType(deletedTypeName))
            {
                output.AddNamedProperty("string | " + typeName + " | " + deletedTypeName, propertyName, null, false);
                return;
            }

            output.AddNamedProperty("string | " + typeName, propertyName, null, false);
        }
    }
}
