using App.Documents;
using Codegen.Core;
using Microsoft.OpenApi.Models;

namespace Codegen.Angular
{
    /// <summary>
    /// Rule for extracting named string types from OpenAPI schemas that are classified as NameEnumType.
    /// </summary>
    class StringSchemaRule : ISchemaExporter
    {
        readonly ISchemaRegistry _schemaMappingContext;
        readonly ISchemaTypeMapper _typeKindDetermination;
        readonly FilterOptions _options;

        public StringSchemaRule(ISchemaRegistry InputSchemaMappingContext, ISchemaTypeMapper InputTypeKindDetermination, FilterOptions InputOptions)
        {
            _schemaMappingContext = InputSchemaMappingContext;
            _typeKindDetermination = InputTypeKindDetermination;
            _options = InputOptions;
        }

        public void Handle(string InputKey, OpenApiSchema InputSchema)
        {
            // Guard: Only handle NameEnumType
            if (_typeKindDetermination.DetermineKind(InputSchema) != SchemaKind.NameEnumType)
                return;

            ExtractName(InputKey, InputSchema);
        }

        /// <summary>
        /// Registers the schema as a named string type, keeping nullability, description and the
        /// resolved dictionary value target.
        /// </summary>
        void ExtractName(string InputKey, OpenApiSchema InputSchema)
        {
            var Property = new ParameterDefinition();
            // Extract ValueType and metadata
            Property.KeyTypeName = "string";
            Property.Description = ResolveTargetSchemaReference(InputSchema);
            Property.IsNullable = InputSchema.Nullable;
            Property.Location = InputSchema.Description;

            var ExtractedProperty = new PathEntry();
            // Keys under "#/components/schemas/" keep their own name; other keys take their name
            // from the title when one is set, e.g. title "Code" names the type as if it were
            // "#/components/schemas/Code", and fall back to the key otherwise.
            ExtractedProperty.Name = InputKey.StartsWith("#/components/schemas/") ? NameHelper.GetTypeName(InputKey) : string.IsNullOrEmpty(InputSchema.Title) ? NameHelper.GetTypeName(InputKey) : NameHelper.GetTypeName($"#/components/schemas/{InputSchema.Title}");
            ExtractedProperty.FullReference = InputKey;
            ExtractedProperty.Info = SchemaKind.NameEnumType;
            ExtractedProperty.DictionaryInfo = Property;

            _schemaMappingContext.Register(InputKey, ExtractedProperty, InputSchema);
        }

        /// <summary>
        /// A reference wins over the value's type, which the reader copies from the referenced
        /// schema; a reference without a V3 string is rebuilt from its id.
        /// </summary>
        string ResolveTargetSchemaReference(OpenApiSchema InputSchema)
        {
            // Get target schema from AdditionalProperties
            if (InputSchema.AdditionalProperties != null)
            {
                var DictValueSchema = InputSchema.AdditionalProperties;
                // A type mapping for the value's type and format names the primitive it maps to.
                var Mapped = _options.MappedTypeName(DictValueSchema.Type, DictValueSchema.Format);
                if (Mapped != null)
                    return Mapped;
                if (DictValueSchema.Reference != null)
                    return DictValueSchema.Reference.ReferenceV3 ?? $"#/components/schemas/{DictValueSchema.Reference.Id}";
                if (!string.IsNullOrEmpty(DictValueSchema.Type))
                    return DictValueSchema.Type;
            }

            // Fallback: unknown target
            return "object";
        }
    }
}
