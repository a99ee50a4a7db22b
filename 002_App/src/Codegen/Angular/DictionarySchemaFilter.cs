namespace Codegen.Angular
{
    using System.Linq;
    using App.Documents;
    using Microsoft.OpenApi.Models;

    /// <summary>
    /// Registers component schemas, skipping those whose additionalProperties reference an empty schema
    /// </summary>
    internal class DictionarySchemaFilter : IDocumentPostProcessor
    {
        private readonly ISchemaWriter schemaWriter;
        private readonly ISchemaRegistry schemaRegistry;
        private readonly System.Collections.Generic.Dictionary<string, string> alreadyReplacedReferences = new System.Collections.Generic.Dictionary<string, string>();

        public DictionarySchemaFilter(ISchemaWriter schemaWriter, ISchemaRegistry schemaRegistry)
        {
            this.schemaWriter = schemaWriter;
            this.schemaRegistry = schemaRegistry;
        }

        /// <summary>
        /// Registers the component schemas of the OpenAPI document, leaving out those whose
        /// additionalProperties only reference an empty schema
        /// </summary>
        /// <param name="document">The OpenAPI document</param>
        public void RegisterUnreferencedSchemas(OpenApiDocument document)
        {
            // With no components section nothing is registered and no call fails.
            if (document.Components?.Schemas != null)
            {
                // Find additionalProperties with reference-only patterns
                var referenceOnlyAdditionalProps = new System.Collections.Generic.HashSet<string>();
                // The first pass collects every name to skip before any registration, so the order
                // of components does not matter.
                foreach (var schema in document.Components.Schemas)
                {
                    if (this.HasReferenceOnlyAdditionalProperties(schema.Value, document))
                    {
                        referenceOnlyAdditionalProps.Add(schema.Key);
                    }
                }

                // Register all remaining component schemas
                foreach (var schema in document.Components.Schemas)
                {
                    // Skip component schemas whose additionalProperties reference an empty schema
                    // as they need to remain as dictionary types
                    if (!referenceOnlyAdditionalProps.Contains(schema.Key))
                    {
                        var reference = "#/components/schemas/" + schema.Key;
                        // Registered under the JSON-pointer form of its component path, e.g.
                        // "#/components/schemas/Pet".
                        this.schemaWriter.DispatchExtraction(reference, schema.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Checks if a schema's additionalProperties contains only a reference to an empty schema
        /// </summary>
        private bool HasReferenceOnlyAdditionalProperties(OpenApiSchema schema, OpenApiDocument document)
        {
            if (schema.AdditionalProperties == null)
            {
                return false;
            }

            // If this schema has properties, it's not a pure reference schema
            if (schema.Properties != null && schema.Properties.Count > 0)
            {
                // A schema with its own properties is an object with extra keys, not a pure
                // dictionary, so it is registered.
                return false;
            }

            // Check if additionalProperties has a reference that points to an empty schema
            if (schema.AdditionalProperties.Reference != null)
            {
                var refId = schema.AdditionalProperties.Reference.Id;
                // Only local component schemas are looked up; a reference id missing from
                // components leaves the schema registered.
                if (document.Components?.Schemas != null && document.Components.Schemas.TryGetValue(refId, out var referencedSchema))
                {
                    // Check if the referenced schema is empty
                    return this.IsEmptySchema(referencedSchema);
                }
            }

            return false;
        }

        /// <summary>
        /// Checks if a schema is empty (no type, structure or constraints)
        /// </summary>
        private bool IsEmptySchema(OpenApiSchema schema)
        {
            // Empty schemas have no type, no properties, no enum, no constraints
            return string.IsNullOrEmpty(schema.Type) &&
                   (schema.Properties == null || schema.Properties.Count == 0) &&
                   (schema.Enum == null || schema.Enum.Count == 0) &&
                   (schema.OneOf == null || schema.OneOf.Count == 0) &&
                   (schema.AnyOf == null || schema.AnyOf.Count == 0) &&
                   (schema.AllOf == null || schema.AllOf.Count == 0) &&
                   schema.Items == null &&
                   schema.AdditionalProperties == null &&
                   schema.Nullable == false &&
                   schema.Minimum == null &&
                   schema.Maximum == null &&
                   string.IsNullOrEmpty(schema.Pattern) &&
                   string.IsNullOrEmpty(schema.Format);
        }
    }
}
