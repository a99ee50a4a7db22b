using System;
using System.Collections.Generic;
using Abstractions;
using App.Documents;
using App.Reflection.Proxies;
using Microsoft.OpenApi;

namespace TypeScriptGeneration
{
    /// <summary>
    /// Strategy for processing properties whose resolved type is a union type.
    /// </summary>
    internal class UnionPropertyHandler : IUnionFileWriter
    {
        /// <summary>
        /// Determines whether this strategy can handle the specified schema property.
        /// </summary>
        /// <param name="property">The schema property to check.</param>
        /// <returns>True if the property resolves to a named union type; otherwise, false.</returns>
        public bool CanHandle(Section property)
        {
            // Only named unions qualify; a union kind with an empty Description falls through to
            // other handlers, since the Description is the key into the union table.
            return property.ResolvedType != null && property.ResolvedType.Info == SchemaKind.UnionType && !string.IsNullOrEmpty(property.ResolvedType.FullReference);
        }

        /// <summary>
        /// Processes the schema property and writes the appropriate TypeScript property declaration to the output.
        /// </summary>
        /// <param name="output">The builder to write the property definition to.</param>
        /// <param name="propertyName">The name of the property being processed.</param>
        /// <param name="property">The schema property containing union type information.</param>
        /// <param name="generatedTypes">Collection of previously generated type references that can be referenced by this property.</param>
        /// <param name="unionTypes">Collection of union types with their names and union type information.</param>
        /// <param name="unionTypeReferences">Collection of union type references mapped by their names.</param>
        /// <param name="referencedUnionTypes">Collection to track which union types are being referenced by this property.</param>
        public void WriteUnionProperty(
                IParameterRuleBuilder output,
                string propertyName,
                Section property,
                IDictionary<string, IMetadataBag> generatedTypes,
                IDictionary<string, (string, IResolverSource)> unionTypes,
                IDictionary<string, IMetadataBag> unionTypeReferences,
                HashSet<string> referencedUnionTypes)
        {
            // Repeats the CanHandle precondition so a direct call without a prior CanHandle check
            // fails loudly instead of writing an empty type name.
            if (property.ResolvedType == null || string.IsNullOrEmpty(property.ResolvedType.FullReference))
            {
                throw new InvalidOperationException($"Union property '{propertyName}' has no resolved type information.");
            }

            var typeInfo = property.ResolvedType;
            var unionTypeName = typeInfo.FullReference;

            // Check if this union type is being referenced
            if (unionTypes.ContainsKey(unionTypeName))
            {
                var unionType = unionTypes[unionTypeName];
                var unionName = unionType.Item1;

                // Look up the generated union type from the references
                if (unionTypeReferences.ContainsKey(unionName))
                {
                    var unionTypeOutput = unionTypeReferences[unionName];
                    // Collapsed properties go through WriteCustomProperty with the nullable flag
                    // set, so the written type can hold null; expanded ones use the plain
                    // template.
                    if (property.IsNullable)
                    {
                        TypeScriptTypeWriters.WriteCustomProperty(output, propertyName, "$unionType", true, w => w.WriteProperty("$unionType", unionTypeOutput), false);
                    }
                    else
                    {
                        output.AddTemplatedProperty(propertyName, "$unionType", w => w.WriteProperty("$unionType", unionTypeOutput), null, false);
                    }
                }
                else
                {
                    // Fallback: write with resolved union type name
                    if (property.IsNullable)
                    {
                        // No generated output exists for this union, so the bare name is written
                        // with no resolver sources and nothing is imported for it.
                        TypeScriptTypeWriters.WriteCustomProperty(output, propertyName, "$unionType", true, w => w.WriteProperty("$unionType", unionName, Array.Empty<IResolverSource>()), false);
                    }
                    else
                    {
                        output.AddTemplatedProperty(propertyName, "$unionType", w => w.WriteProperty("$unionType", unionName, Array.Empty<IResolverSource>()), null, false);
                    }
                }

                // Track this union type as being referenced
                referencedUnionTypes.Add(unionTypeName);
            }
            else
            {
                // Fallback: union type not resolved, write with type name
                var typeName = typeInfo.Name ?? "unknown";
                // Unresolved unions still keep nullability for collapsed properties by appending "
                // | null" to the raw name, for example "Shape | null".
                if (property.IsNullable)
                {
                    output.AddNamedProperty(typeName + " | null", propertyName, null, false);
                }
                else
                {
                    output.AddNamedProperty(typeName, propertyName, null, false);
                }
            }
        }
    }
}
