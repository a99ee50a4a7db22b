using System;
using System.Collections.Generic;
using Microsoft.OpenApi;
using Abstractions;
using App.Documents;
using App.Reflection.Proxies;

namespace TypeScriptGeneration
{
    /// <summary>
    /// Strategy for processing record properties (dictionary/map properties with string keys).
    /// </summary>
    internal class DictionaryPropertyHandler : IFullFileWriter
    {
        /// <summary>
        /// Delegate for getting the dictionary value type expression.
        /// </summary>
        private readonly Func<ParameterDefinition, Dictionary<string, object>, string> _getDictionaryValueTypeExpression;

        /// <summary>
        /// Delegate for getting the primitive type for a schema.
        /// </summary>
        private readonly Func<PathEntry, Type?> _getPrimitiveType;

        /// <summary>
        /// Delegate for mapping primitive type names.
        /// </summary>
        private readonly Func<string, string> _mapPrimitiveTypeName;

        /// <summary>
        /// Union types for reference type creation.
        /// </summary>
        private readonly IReadOnlyDictionary<string, IMetadataBag> _unionTypeReferences;

        /// <summary>
        /// Alias types for reference type creation.
        /// </summary>
        private readonly IReadOnlyDictionary<string, IMetadataBag> _aliasTypeReferences;

        /// <summary>
        /// Initializes a new instance of the <see cref="DictionaryPropertyHandler"/> class.
        /// </summary>
        /// <param name="getDictionaryValueTypeExpression">Method to get the dictionary value type expression.</param>
        /// <param name="getPrimitiveType">Method to get the primitive type for a schema.</param>
        /// <param name="mapPrimitiveTypeName">Method to map primitive type names.</param>
        /// <param name="unionTypeReferences">Pre-generated union type references for direct reference.</param>
        /// <param name="aliasTypeReferences">Pre-generated alias type references for direct reference.</param>
        public DictionaryPropertyHandler(
            Func<ParameterDefinition, Dictionary<string, object>, string> getDictionaryValueTypeExpression,
            Func<PathEntry, Type?> getPrimitiveType,
            Func<string, string> mapPrimitiveTypeName,
            IReadOnlyDictionary<string, IMetadataBag> unionTypeReferences,
            IReadOnlyDictionary<string, IMetadataBag> aliasTypeReferences)
        {
            // Both reference tables are captured once here; later union and alias lookups use
            // these, not tables passed per call.
            this._getDictionaryValueTypeExpression = getDictionaryValueTypeExpression ?? throw new ArgumentNullException(nameof(getDictionaryValueTypeExpression));
            this._getPrimitiveType = getPrimitiveType ?? throw new ArgumentNullException(nameof(getPrimitiveType));
            this._mapPrimitiveTypeName = mapPrimitiveTypeName ?? throw new ArgumentNullException(nameof(mapPrimitiveTypeName));
            this._unionTypeReferences = unionTypeReferences ?? throw new ArgumentNullException(nameof(unionTypeReferences));
            this._aliasTypeReferences = aliasTypeReferences ?? throw new ArgumentNullException(nameof(aliasTypeReferences));
        }

        /// <summary>
        /// Determines whether this strategy can handle the specified schema property.
        /// </summary>
        /// <param name="property">The schema property to check.</param>
        /// <returns>True if the property represents a dictionary/map type; otherwise, false.</returns>
        public bool CanHandle(Section property)
        {
            // Handling depends only on IsDictionary; value-type data is checked later in
            // WriteDictionaryProperty.
            return property.IsDictionary;
        }

        /// <summary>
        /// Processes the schema property and writes the appropriate TypeScript property declaration to the output.
        /// </summary>
        /// <param name="output">The builder to write the property definition to.</param>
        /// <param name="propertyName">The name of the property being processed.</param>
        /// <param name="property">The schema property containing dictionary type information.</param>
        /// <param name="generatedTypes">Collection of previously generated type references that can be referenced by this property.</param>
        /// <param name="unionTypes">Collection of union types with their names and union type information.</param>
        /// <param name="aliasTypes">Collection of alias types with their names and alias type information.</param>
        /// <param name="dictionaryTypeTable">Table of known dictionary types.</param>
        /// <param name="referencedUnionTypes">Collection to track which union types are being referenced by this property.</param>
        /// <param name="referencedAliasTypes">Collection to track which alias types are being referenced by this property.</param>
        /// <param name="referencedDictionaryTypes">Collection to track which dictionary types are being referenced by this property.</param>
        public void WriteDictionaryProperty(
            IParameterRuleBuilder output,
            string propertyName,
            Section property,
            IDictionary<string, IMetadataBag> generatedTypes,
            IDictionary<string, (string, IResolverSource)> unionTypes,
            IDictionary<string, (string, IResolverSource)> aliasTypes,
            IDictionaryTypeTable dictionaryTypeTable,
            HashSet<string> referencedUnionTypes,
            HashSet<string> referencedAliasTypes,
            HashSet<string> referencedDictionaryTypes)
        {
            // Try type-info-based resolution first
            if (property.DictionaryValueType != null)
            {
                // DictionaryValueType-based resolution takes priority; the DictionaryValueTypeName
                // string path runs only when DictionaryValueType is null.
                this.ProcessDictionaryWithTypeInfo(output, propertyName, property, generatedTypes, unionTypes, aliasTypes, dictionaryTypeTable, referencedUnionTypes, referencedAliasTypes, referencedDictionaryTypes);
                return;
            }

            if (!string.IsNullOrEmpty(property.DictionaryValueTypeName))
            {
                this.ProcessDictionaryWithStringValueType(output, propertyName, property);
                return;
            }

            // Thrown when there is neither a DictionaryValueType nor a DictionaryValueTypeName, so no dictionary is
            // written without a value type.
            throw new InvalidOperationException($"Dictionary property '{propertyName}' has no value type information. This indicates incomplete type extraction from the OpenAPI schema.");
        }

        /// <summary>
        /// Processes dictionary properties using type-info-based type resolution.
        /// </summary>
        /// <param name="output">The builder to write the property definition to.</param>
        /// <param name="propertyName">The name of the property being processed.</param>
        /// <param name="property">The schema property containing dictionary type information.</param>
        /// <param name="generatedTypes">Collection of previously generated type references.</param>
        /// <param name="unionTypes">Collection of union types with their names and union type information.</param>
        /// <param name="aliasTypes">Collection of alias types with their names and alias type information.</param>
        /// <param name="dictionaryTypeTable">Table of known dictionary types.</param>
        /// <param name="referencedUnionTypes">Collection to track which union types are being referenced.</param>
        /// <param name="referencedAliasTypes">Collection to track which alias types are being referenced.</param>
        /// <param name="referencedDictionaryTypes">Collection to track which dictionary types are being referenced.</param>
        private void ProcessDictionaryWithTypeInfo(
            IParameterRuleBuilder output,
            string propertyName,
            Section property,
            IDictionary<string, IMetadataBag> generatedTypes,
            IDictionary<string, (string, IResolverSource)> unionTypes,
            IDictionary<string, (string, IResolverSource)> aliasTypes,
            IDictionaryTypeTable dictionaryTypeTable,
            HashSet<string> referencedUnionTypes,
            HashSet<string> referencedAliasTypes,
            HashSet<string> referencedDictionaryTypes)
        {
            var type = property.DictionaryValueType;

            // Handle inline dictionaries
            if (type.Info == SchemaKind.Dictionary)
            {
                output.AddTemplatedProperty(
                    propertyName,
                    "Record<$keyType, $valueType>",
                    new Action<ExpressionWriter>((ExpressionWriter o) => {
                        o.WriteProperty("$keyType", typeof(String));
                        o.WriteProperty("$valueType", typeof(Object));
                    }),
                    null,
                    false
                );
                return;
            }

            // Handle references to generated types
            if (!string.IsNullOrEmpty(type.FullReference) && generatedTypes.ContainsKey(type.FullReference))
            {
                var typeOutput = generatedTypes[type.FullReference];
                output.AddDictionaryProperty(
                    typeof(String),
                    typeOutput,
                    propertyName,
                    null,
                    false
                );
                return;
            }

            if (type.Info == SchemaKind.UnionType && !string.IsNullOrEmpty(type.FullReference) && unionTypes.ContainsKey(type.FullReference))
            {
                var unionType = unionTypes[type.FullReference];
                // Union lookups here use the constructor-supplied references, not a per-call map
                // as the other handlers do.
                if (this._unionTypeReferences.ContainsKey(unionType.Item1))
                {
                    var unionTypeOutput = this._unionTypeReferences[unionType.Item1];
                    output.AddTemplatedProperty(propertyName, "Record<string, $unionType>", new Action<ExpressionWriter>((r) => {
                        r.WriteProperty("$unionType", unionTypeOutput);
                    }), null, false);
                }
                else
                {
                    output.AddTemplatedProperty(propertyName, "Record<string, $unionType>", new Action<ExpressionWriter>((r) => {
                        r.WriteProperty("$unionType", unionType.Item1, System.Array.Empty<IResolverSource>());
                    }), null, false);
                }
                // Referenced sets record the FullReference key, matching the other handlers'
                // tracking.
                referencedUnionTypes.Add(type.FullReference);
                return;
            }

            // Alias values follow the same pattern as unions: the generated reference if present,
            // otherwise the bare alias name with no resolver sources.
            if (type.Info == SchemaKind.AliasType && !string.IsNullOrEmpty(type.FullReference) && aliasTypes.ContainsKey(type.FullReference))
            {
                var aliasType = aliasTypes[type.FullReference];
                if (this._aliasTypeReferences.ContainsKey(aliasType.Item1))
                {
                    var aliasTypeOutput = this._aliasTypeReferences[aliasType.Item1];
                    output.AddTemplatedProperty(propertyName, "Record<string, $aliasType>", new Action<ExpressionWriter>((a) => {
                        a.WriteProperty("$aliasType", aliasTypeOutput);
                    }), null, false);
                }
                else
                {
                    output.AddTemplatedProperty(propertyName, "Record<string, $aliasType>", new Action<ExpressionWriter>((a) => {
                        a.WriteProperty("$aliasType", aliasType.Item1, System.Array.Empty<IResolverSource>());
                    }), null, false);
                }
                referencedAliasTypes.Add(type.FullReference);
                return;
            }

            // Handle primitive types
            if (type.Info == SchemaKind.Primitive)
            {
                var primitiveType = this._getPrimitiveType(type);
                if (primitiveType != null)
                {
                    output.AddDictionaryProperty(
                        typeof(String),
                        primitiveType,
                        propertyName,
                        null,
                        false
                    );
                    return;
                }
            }

            // Fallback to name-based resolution
            var typeName = this.SanitizeTypeName(type.Name);

            output.AddNamedProperty(
                "Record<string, " + typeName + ">",
                propertyName,
                null,
                false
            );
        }

        /// <summary>
        /// Processes dictionary properties using string value type (backward compatibility).
        /// </summary>
        /// <param name="output">The builder to write the property definition to.</param>
        /// <param name="propertyName">The name of the property being processed.</param>
        /// <param name="property">The schema property containing dictionary value type information.</param>
        private void ProcessDictionaryWithStringValueType(IParameterRuleBuilder output, string propertyName, Section property)
        {
            // The legacy path maps the Description through the primitive-name delegate; only the
            // mapped value "dictionary" gets special handling.
            var valueTypeName = this._mapPrimitiveTypeName(property.DictionaryValueTypeName);

            // A "dictionary" value type becomes a nested record of any, for example Record<string,
            // Record<string, any>>.
            if (valueTypeName == "dictionary")
            {
                output.AddNamedProperty(
                    "Record<string, Record<string, any>>",
                    propertyName,
                    null,
                    false
                );
            }
            else
            {
                output.AddNamedProperty(
                    "Record<string, " + valueTypeName + ">",
                    propertyName,
                    null,
                    false
                );
            }
        }

        /// <summary>
        /// Sanitizes a type name to be a valid TypeScript identifier.
        /// </summary>
        /// <param name="typeName">The type name to sanitize.</param>
        /// <returns>The sanitized type name.</returns>
        private string SanitizeTypeName(string? typeName)
        {
            // Null or empty input is returned unchanged, so callers can get null back despite the
            // non-null return type.
            if (string.IsNullOrEmpty(typeName))
                return typeName!;

            // Convert common naming patterns to TypeScript-style
            var parts = typeName.Split(new[] { '_', '-', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Reached when the name is only separators, for example "__"; the original string is
            // returned as is.
            if (parts.Length == 0)
                return typeName!;

            for (int i = 0; i < parts.Length; i++)
            {
                if (parts[i].Length > 0)
                {
                    // All-caps parts longer than one character are lowered after the first letter
                    // ("API" gives "Api"); single letters and mixed-case parts only get a capital
                    // first letter ("iPhone" gives "IPhone").
                    if (parts[i].Length > 1 && parts[i] == parts[i].ToUpper())
                    {
                        // Handle all-caps words like "API" -> "Api"
                        parts[i] = char.ToUpper(parts[i][0]) + parts[i].Substring(1).ToLower();
                    }
                    else
                    {
                        // Standard PascalCase
                        parts[i] = char.ToUpper(parts[i][0]) + (parts[i].Length > 1 ? parts[i].Substring(1) : "");
                    }
                }
            }

            return string.Join("", parts);
        }
    }
}
