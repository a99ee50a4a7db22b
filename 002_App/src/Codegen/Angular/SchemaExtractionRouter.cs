using System;
using System.Collections.Generic;
using System.Linq;
using App.Documents;
using Codegen.Core;
using Microsoft.OpenApi.Models;

namespace Codegen.Angular
{
    /// <summary>
    /// Composite rule that orchestrates the extraction of named types from OpenAPI schemas.
    /// </summary>
    class SchemaExtractionRouter : ISchemaAttributor
    {
        readonly ISchemaTypeMapper _typeKindDetermination;
        readonly List<IEnumValueReader> _rules;

        /// <summary>
        /// Both arguments are required; a null for either throws at construction rather than on the
        /// first schema.
        /// </summary>
        public SchemaExtractionRouter(ISchemaTypeMapper InputTypeKindDetermination, IEnumerable<IEnumValueReader> InputRules)
        {
            _typeKindDetermination = InputTypeKindDetermination ?? throw new ArgumentNullException("typeKindDetermination");
            // Rules are tried from highest to lowest priority, so a more specific rule must report
            // a higher Priority than a general one that would also accept the schema.
            _rules = (InputRules ?? throw new ArgumentNullException("rules")).OrderByDescending(i => i.Priority).ToList();
        }

        public void ProcessSchema(string InputKey, OpenApiSchema InputSchema)
        {
            // Guard: Skip composed schemas (oneOf / anyOf)
            if ((InputSchema.OneOf?.Count > 0) || (InputSchema.AnyOf?.Count > 0))
                return;

            // Only object types are routed to the extraction rules
            if (_typeKindDetermination.DetermineKind(InputSchema) != SchemaKind.ObjectType)
                return;

            // Find the appropriate rule and delegate the work
            var applicableStrategy = _rules.FirstOrDefault(i => i.CanHandle(InputKey, InputSchema));

            // An object schema that no rule accepts stops generation instead of being dropped, and
            // the message lists the counts needed to see why it matched nothing.
            if (applicableStrategy == null)
                throw new InvalidOperationException($"No object extraction rule found for schema '{InputKey}'. " +
                    $"Schema type: {InputSchema.Type}, Properties: {InputSchema.Properties?.Count}, " +
                    $"AllOf: {InputSchema.AllOf?.Count}, OneOf: {InputSchema.OneOf?.Count}, AnyOf: {InputSchema.AnyOf?.Count}");

            applicableStrategy.GenerateType(InputKey, InputSchema);
        }
    }
}
