using System;
using App.Documents;
using Codegen.Core;

namespace Codegen.Angular
{
    /// <summary>
    /// Registers schemas of a simple kind as inline definitions instead of references.
    /// </summary>
    class SimpleSchemaMapper : ISchemaAdder
    {
        /// <summary>
        /// Read only by Map through DetermineKind, and never reassigned after construction.
        /// </summary>
        readonly ISchemaRegistry registry;
        readonly ISchemaTypeMapper typeMapper;
        readonly FilterOptions options;
        /// <summary>
        /// Initializes the mapper.
        /// </summary>
        public SimpleSchemaMapper(ISchemaRegistry registry, ISchemaTypeMapper typeMapper, FilterOptions options) {
          this.registry = registry;
          this.typeMapper = typeMapper;
          this.options = options;
        }

        /// <summary>
        /// Maps a schema of a simple kind into an inline definition.
        /// </summary>
        public void Map(System.String name, Microsoft.OpenApi.Models.OpenApiSchema schema) {
          // Only process schemas that are aliases or primitives
          SchemaKind kind = typeMapper.DetermineKind(schema);
          // Objects, arrays, unions and any other kind leave the registry untouched here.
          if (kind != SchemaKind.Alias && kind != SchemaKind.Primitive)
          {
            return;
          }

          // When the name and the type agree and no constraint is set, the schema is registered as
          // a primitive that keeps only its nullability. Otherwise every constraint is copied over.
          if (this.ShouldInlineAsPrimitive(name, schema))
          {
            this.InlineAsPrimitive(name, schema);
          }
          else
          {
            this.InlineAsAlias(name, schema);
          }
      }

        /// <summary>
        /// Determines if a schema should be inlined as a primitive without constraints.
        /// </summary>
        private System.Boolean ShouldInlineAsPrimitive(System.String name, Microsoft.OpenApi.Models.OpenApiSchema schema)
        {
          // Check if the schema type matches what we'd expect for a primitive
          System.String simpleName = NameHelper.SimplifyName(name)
              ?.ToLowerInvariant();
          // Both sides are lowercased, so "String" matches "string". A null Type leaves schemaType
          // null, no branch below matches, and only the raw-name check can still return true.
          System.String schemaType = schema.Type?.ToLowerInvariant();
          System.Boolean typeMatches = false;

          // String types
          if (schemaType == "string" &&
              (simpleName == "string" || simpleName == "timestamp"))
          {
            typeMatches = true;
          }
          // Boolean types
          else if (schemaType == "boolean" &&
              (simpleName == "boolean" || simpleName == "boxedboolean"))
          {
            typeMatches = true;
          }
          // Numeric types
          else if (schemaType == "integer" &&
              (simpleName == "integer" || simpleName == "boxedinteger" || simpleName == "long"))
          {
            // "long" counts only when the type is integer. A schema named Long with type string
            // falls through.
            typeMatches = true;
          }
          else if (schemaType == "number" &&
              (simpleName == "number" || simpleName == "double" || simpleName == "float"))
          {
            typeMatches = true;
          }

          // A matching primitive without any constraints can be inlined
          if (typeMatches &&
              System.String.IsNullOrEmpty(schema.Format) &&
              schema.Minimum == null && schema.Maximum == null && schema.MinLength == null && schema.MaxLength == null && System.String.IsNullOrEmpty(schema.Pattern) &&
              schema.Default == null)
          {
            // Any format, bound, length, pattern or default blocks this path even when the name
            // matches. For example, "Timestamp" typed string with format date-time returns false
            // here.
            return true;
          }

          // Check if this is a known primitive type name
          if (name == "string" || name == "integer" ||
              name == "number" || name == "boolean")
          {
            // The raw name is compared case-sensitively and without simplifying, so "String" or a
            // prefixed name never reaches this branch. The constraint test is the same as above.
            return System.String.IsNullOrEmpty(schema.Format) &&
                schema.Minimum == null && schema.Maximum == null && schema.MinLength == null && schema.MaxLength == null && System.String.IsNullOrEmpty(schema.Pattern) &&
                schema.Default == null;
          }

          return false;
      }

        /// <summary>
        /// Registers the schema as its inline primitive type that keeps only its nullability.
        /// </summary>
        private void InlineAsPrimitive(System.String name, Microsoft.OpenApi.Models.OpenApiSchema schema)
        {
          // Title and tag are cleared so the alias carries no label of its own. Only the
          // nullability flag is kept.
          FieldOptions options = new FieldOptions();
          options.Title = null;
          options.Tag = null;
          options.IsNullable = schema.Nullable;

          // Create a new inline definition (not a reference)
          PathEntry descriptor = new PathEntry();
          // Named by its type, like the built-in primitives that every primitive reader expects
          descriptor.Name = schema.Type;
          // FullReference keeps the full original name while Name holds the type, so the
          // original key stays recoverable.
          descriptor.FullReference = name;
          descriptor.Info = SchemaKind.Primitive;
          descriptor.PrimitiveInfo = options;

          // Replace the original definition
          this.registry.Register(name, descriptor, schema);
      }

        /// <summary>
        /// Registers the schema as an inline primitive with its constraints preserved.
        /// </summary>
        private void InlineAsAlias(System.String name, Microsoft.OpenApi.Models.OpenApiSchema schema)
        {
          // Convert to an alias of the primitive type with preserved constraints
          ValidationRules rules = new ValidationRules();
          // A type mapping for the type and format names the primitive the alias stands for.
          rules.AliasedTypeName = this.options.MappedTypeName(schema.Type, schema.Format) ?? schema.Type;
          rules.Format = schema.Format;
          rules.IsNullable = schema.Nullable;
          rules.MinLength = schema.MinLength;
          rules.MaxLength = schema.MaxLength;
          rules.Pattern = schema.Pattern;
          rules.Minimum = schema.Minimum;
          rules.Maximum = schema.Maximum;
          rules.ExclusiveMinimum = schema.ExclusiveMinimum;
          rules.ExclusiveMaximum = schema.ExclusiveMaximum;
          // The default is stored as a plain value rather than a Microsoft.OpenApi wrapper.
          rules.DefaultValue = this.ConvertDefaultValue(schema.Default);
          rules.Description = schema.Description;

          PathEntry descriptor = new PathEntry();
          descriptor.Name = NameHelper.SimplifyName(name);
          descriptor.FullReference = name;
          descriptor.Info = SchemaKind.Alias;
          descriptor.AliasInfo = rules;

          // Replace the original definition
          this.registry.Register(name, descriptor, schema);
      }

        /// <summary>
        /// Converts an OpenAPI value into a plain object.
        /// </summary>
        private System.Object ConvertDefaultValue(Microsoft.OpenApi.Any.IOpenApiAny value)
        {
          // A missing default stays null, so no default value is recorded.
          if (value == null)
          {
            return null;
          }

          if (value is Microsoft.OpenApi.Any.OpenApiString openApiString)
          {
            return openApiString.Value;
          }

          if (value is Microsoft.OpenApi.Any.OpenApiInteger openApiInteger)
          {
            return openApiInteger.Value;
          }

          if (value is Microsoft.OpenApi.Any.OpenApiDouble openApiDouble)
          {
            return openApiDouble.Value;
          }

          if (value is Microsoft.OpenApi.Any.OpenApiFloat openApiFloat)
          {
            return openApiFloat.Value;
          }

          if (value is Microsoft.OpenApi.Any.OpenApiBoolean openApiBoolean)
          {
            return openApiBoolean.Value;
          }

          // Any other kind, such as arrays, objects, dates or bytes, falls back to its ToString
          // text.
          return value.ToString();
      }
    }
}
