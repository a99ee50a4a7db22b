namespace Codegen.Angular
{
    using App.Documents;
    using Microsoft.OpenApi.Models;

    /// <summary>
    /// Extracts inline sub-schemas from the composition keywords of component schemas
    /// </summary>
    internal class InlineSchemaExtractor : IDocumentProcessor
    {
        private readonly ISchemaWriter schemaWriter;
        private readonly ISchemaRegistry schemaRegistry;

        public InlineSchemaExtractor(ISchemaWriter schemaWriter, ISchemaRegistry schemaRegistry)
        {
            this.schemaWriter = schemaWriter;
            this.schemaRegistry = schemaRegistry;
        }

        public void ExtractDocument(OpenApiDocument document)
        {
            this.ProcessComponentSchemas(document);
        }

        /// <summary>
        /// Processes the composition keywords of all component schemas
        /// </summary>
        /// <param name="document">The OpenAPI document</param>
        private void ProcessComponentSchemas(OpenApiDocument document)
        {
            if (document.Components?.Schemas != null)
            {
                foreach (var schema in document.Components.Schemas)
                {
                    var schemaName = schema.Key;
                    var schemaObj = schema.Value;

                    // The pointer is built from the raw component key, so a key containing "/" or
                    // "~" yields a path that is not escaped.
                    var reference = "#/components/schemas/" + schemaName;

                    // Process composition keywords for components/schemas
                    this.ProcessCompositionKeywords(schemaObj, reference);
                }
            }
        }

        /// <summary>
        /// Registers inline sub-schemas found in allOf, oneOf, anyOf and not
        /// </summary>
        /// <param name="schema">The schema object</param>
        /// <param name="reference">The reference path</param>
        private void ProcessCompositionKeywords(OpenApiSchema schema, string reference)
        {
            // Handle allOf composition keyword
            if (schema.AllOf != null)
            {
                // allOf members are only walked, never registered themselves, so only their nested
                // oneOf, anyOf or not members get extracted.
                for (int i = 0; i < schema.AllOf.Count; i++)
                {
                    var subSchema = schema.AllOf[i];
                    // Members carrying a $ref are skipped because they already point at a named
                    // component and need no generated name.
                    if (subSchema.Reference == null)
                    {
                        // The index keeps the path unique per member, e.g.
                        // "#/components/schemas/Pet/allOf/1".
                        var subReference = string.Format(
                            "{0}/allOf/{1}",
                            reference,
                            i);
                        this.ProcessCompositionKeywords(subSchema, subReference);
                    }
                }
            }

            // Handle oneOf composition keyword
            if (schema.OneOf != null && schema.OneOf.Count > 1)
            {
                // A single-member oneOf is left alone; only a choice between two or more members
                // gets its members registered.
                for (int i = 0; i < schema.OneOf.Count; i++)
                {
                    var subSchema = schema.OneOf[i];
                    // A member that is only an allOf of references is kept inline instead of
                    // becoming a new type.
                    if (subSchema.Reference == null && !this.IsInlineable(subSchema))
                    {
                        var subReference = string.Format(
                            "{0}/oneOf/{1}",
                            reference,
                            i);
                        // Registration happens before recursion, so a parent member is registered
                        // ahead of its own nested members.
                        this.schemaWriter.DispatchExtraction(subReference, subSchema);
                        this.ProcessCompositionKeywords(subSchema, subReference);
                    }
                }
            }

            // Handle anyOf composition keyword
            if (schema.AnyOf != null && schema.AnyOf.Count > 1)
            {
                for (int i = 0; i < schema.AnyOf.Count; i++)
                {
                    var subSchema = schema.AnyOf[i];
                    if (subSchema.Reference == null && !this.IsInlineable(subSchema))
                    {
                        var subReference = string.Format(
                            "{0}/anyOf/{1}",
                            reference,
                            i);
                        this.schemaWriter.DispatchExtraction(subReference, subSchema);
                        this.ProcessCompositionKeywords(subSchema, subReference);
                    }
                }
            }

            // Handle not composition keyword
            if (schema.Not != null && schema.Not.Reference == null)
            {
                // "not" holds one schema, so the path has no index, e.g.
                // "#/components/schemas/Pet/not".
                var subReference = reference + "/not";
                this.schemaWriter.DispatchExtraction(subReference, schema.Not);
                this.ProcessCompositionKeywords(schema.Not, subReference);
            }
        }

        /// <summary>
        /// Determines if a schema is inlinable based on simple property checks
        /// </summary>
        /// <param name="schema">The schema to check</param>
        /// <returns>True if the schema appears to be inlinable</returns>
        private bool IsInlineable(OpenApiSchema schema)
        {
            // A primitive member is written into the union as its type, and is no alias of its own
            if (schema.Type is "string" or "integer" or "number" or "boolean")
            {
                return true;
            }

            // Check if it's an allOf with references only (allOf/$ref pattern)
            if (schema.AllOf != null && schema.AllOf.Count > 0)
            {
                // Check that the parent object itself is just structural (no properties or other keywords)
                if (schema.Properties?.Count > 0 ||
                    schema.OneOf?.Count > 0 ||
                    schema.AnyOf?.Count > 0 ||
                    !string.IsNullOrEmpty(schema.Type) ||
                    schema.Enum?.Count > 0)
                {
                    // Any own structure (properties, oneOf, anyOf, a type or an enum) means the
                    // wrapper adds content beyond the references.
                    return false;
                }

                // Check all allOf items are simple references
                foreach (var allOfItem in schema.AllOf)
                {
                    if (allOfItem.Reference == null)
                    {
                        // A single inline member is enough to make the whole allOf non-inlineable.
                        return false;
                    }
                }

                return true;
            }

            // Other schemas without allOf, including an empty allOf list, are never treated as
            // inlineable here.
            return false;
        }
    }
}
