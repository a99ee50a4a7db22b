/*
 * Registers schemas that the type mapper classifies as free-form objects, such as maps, described
 * objects without properties and bare objects. Handle checks the kind first, then tries three
 * shape tests in a fixed order: dictionary, documented object, then pure object. The first shape
 * that matches sets the kind tag and the direct-value flag passed to ExtractFreeFormObject. That
 * method copies the schema's metadata into a TreeNode, wraps it in a PathEntry and registers it
 * under the same key. A free-form schema that matches no shape throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using App.Documents;
using Codegen.Core;
using Microsoft.OpenApi.Any;
using Microsoft.OpenApi.Models;

namespace Codegen.Angular
{
    /// <summary>
    /// Rule for extracting named types from OpenAPI schemas that are classified as FreeFormObjectType.
    /// This includes dictionary types, documented free-form objects and pure object types.
    /// </summary>
    class FreeFormSchemaRule : ISchemaValidator
    {
        /// <summary>
        /// Receives one registration per handled schema, keyed by the schema key passed to Handle.
        /// </summary>
        readonly ISchemaRegistry _schemaMappingContext;
        /// <summary>
        /// Consulted before any shape test, so schemas of any other kind return without effect.
        /// </summary>
        readonly ISchemaTypeMapper _typeKindDetermination;

        public FreeFormSchemaRule(ISchemaRegistry InputSchemaMappingContext, ISchemaTypeMapper InputTypeKindDetermination)
        {
            _schemaMappingContext = InputSchemaMappingContext;
            _typeKindDetermination = InputTypeKindDetermination;
        }

        public void Handle(string InputKey, OpenApiSchema InputSchema)
        {
            // Guard: Only handle FreeFormObjectType
            if (_typeKindDetermination.DetermineKind(InputSchema) != SchemaKind.FreeFormObjectType)
                return;

            // Dictionary is tested first because IsPureObject ignores AdditionalProperties when
            // Type is empty, so an untyped map would otherwise be registered as a pure object.
            if (IsDictionary(InputSchema))
            {
                // Dictionaries are the only shape registered with useDirectValue set to true.
                ExtractFreeFormObject(InputKey, InputSchema, ServiceKind.Dictionary, true);
                return;
            }

            if (IsDocumentedObject(InputSchema))
            {
                ExtractFreeFormObject(InputKey, InputSchema, ServiceKind.DocumentedObject, false);
                return;
            }

            if (IsPureObject(InputSchema))
            {
                ExtractFreeFormObject(InputKey, InputSchema, ServiceKind.PureObject, false);
                return;
            }

            // Reached when the kind is FreeFormObjectType but no shape fits, for example an object
            // with properties, or one with a format and no description.
            throw new NotSupportedException($"Schema '{InputKey}' is not a free-form type - has defined structure");
        }

        void ExtractFreeFormObject(string key, OpenApiSchema schema, ServiceKind kind, bool useDirectValue)
        {
            var freeFormInfo = new TreeNode();
            // Extract common metadata and FreeFormObject-specific properties
            freeFormInfo.FreeFormKind = kind;
            freeFormInfo.IsNullable = schema.Nullable;
            // Default and Example are turned into strings with ToString, so typed values are not
            // kept; a null default stays null.
            freeFormInfo.DefaultValue = ExtractDefaultValue(schema.Default);
            freeFormInfo.Description = schema.Description;
            freeFormInfo.Title = schema.Title;
            freeFormInfo.Examples = ExtractExampleArray(schema.Example);
            freeFormInfo.UseDirectValue = useDirectValue;

            var entry = new PathEntry();
            // The display name comes from NameHelper, while FullReference keeps the key unchanged
            // for later lookups.
            entry.Name = NameHelper.GetTypeName(key);
            entry.FullReference = key;
            entry.Info = SchemaKind.FreeFormObjectType;
            entry.FreeFormInfo = freeFormInfo;

            _schemaMappingContext.Register(key, entry, schema);
        }

        bool IsPureObject(OpenApiSchema InputSchema)
        {
            if (InputSchema.Properties != null && InputSchema.Properties.Count > 0)
                return false;

            // An empty type counts as an object; any other type, such as "string", rules the
            // schema out.
            if (!string.IsNullOrEmpty(InputSchema.Type) && InputSchema.Type != "object")
                return false;

            // An explicit "object" with any map or property constraint, or a discriminator, is not
            // pure.
            if (InputSchema.Type == "object" &&
                (InputSchema.AdditionalProperties != null ||
                 InputSchema.Required?.Count > 0 ||
                 InputSchema.MinProperties.HasValue ||
                 InputSchema.MaxProperties.HasValue ||
                 InputSchema.Discriminator != null))
                return false;

            // Beyond that, any composition, items, numeric, length or item bounds, pattern,
            // format, xml or external docs also rule it out.
            return (InputSchema.Enum == null || InputSchema.Enum.Count == 0) &&
                   (InputSchema.OneOf == null || InputSchema.OneOf.Count == 0) &&
                   (InputSchema.AnyOf == null || InputSchema.AnyOf.Count == 0) &&
                   (InputSchema.AllOf == null || InputSchema.AllOf.Count == 0) &&
                   InputSchema.Items == null &&
                   InputSchema.Not == null &&
                   InputSchema.Xml == null &&
                   InputSchema.ExternalDocs == null &&
                   !InputSchema.Minimum.HasValue &&
                   !InputSchema.Maximum.HasValue &&
                   !InputSchema.MinLength.HasValue &&
                   !InputSchema.MaxLength.HasValue &&
                   !InputSchema.MinItems.HasValue &&
                   !InputSchema.MaxItems.HasValue &&
                   string.IsNullOrEmpty(InputSchema.Pattern) &&
                   string.IsNullOrEmpty(InputSchema.Format);
        }

        bool IsDocumentedObject(OpenApiSchema InputSchema)
        {
            // Needs an unstructured schema without AdditionalProperties plus at least one of
            // description, title, example or default.
            if (!HasNoStructure(InputSchema) || InputSchema.AdditionalProperties != null)
                return false;

            return !string.IsNullOrEmpty(InputSchema.Description) ||
                   !string.IsNullOrEmpty(InputSchema.Title) ||
                   InputSchema.Example != null ||
                   InputSchema.Default != null;
        }

        bool IsDictionary(OpenApiSchema InputSchema)
        {
            if (!HasNoStructure(InputSchema))
                return false;

            return InputSchema.AdditionalProperties != null;
        }

        /// <summary>
        /// Shared by the dictionary and documented tests; unlike IsPureObject it also rejects
        /// schemas that carry a Reference.
        /// </summary>
        static bool HasNoStructure(OpenApiSchema InputSchema)
        {
            return (string.IsNullOrEmpty(InputSchema.Type) || InputSchema.Type == "object") &&
                   (InputSchema.Properties == null || InputSchema.Properties.Count == 0) &&
                   (InputSchema.Enum == null || InputSchema.Enum.Count == 0) &&
                   (InputSchema.OneOf == null || InputSchema.OneOf.Count == 0) &&
                   (InputSchema.AnyOf == null || InputSchema.AnyOf.Count == 0) &&
                   (InputSchema.AllOf == null || InputSchema.AllOf.Count == 0) &&
                   InputSchema.Reference == null &&
                   InputSchema.Items == null;
        }

        object ExtractDefaultValue(IOpenApiAny InputDefault)
        {
            return InputDefault?.ToString();
        }

        List<object> ExtractExampleArray(IOpenApiAny InputExample)
        {
            // An empty list is returned instead of null, and a present example gives a list of
            // exactly one string.
            if (InputExample == null)
                return new List<object>();

            return new List<object> { InputExample.ToString() };
        }
    }
}
