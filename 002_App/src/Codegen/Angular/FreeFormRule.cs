/*
 * Classifies as FreeForm a schema that accepts any value. Matches first accepts a bare schema with
 * no structure or constraints. Otherwise it rejects anything typed or structured, and any oneOf or
 * anyOf list that is present but empty. It then accepts an untyped schema that still carries a
 * constraint or format, or an untyped schema with additionalProperties.
 */
using System.Collections.Generic;
using App.Documents;
using Codegen.Core;
using Microsoft.OpenApi.Models;

namespace Codegen.Angular
{
    /// <summary>
    /// 自由形式（任意值）schema 识别规则
    /// </summary>
    internal class FreeFormRule : IEnumStrategy
    {
        public int Priority => 45;

        public bool Matches(OpenApiSchema schema)
        {
            if (IsBareObject(schema))
            {
                return true;
            }

            // Past the bare-object check, any type, properties, enum, composition or items rules
            // the schema out.
            if (!string.IsNullOrEmpty(schema.Type)
                || schema.Properties?.Count > 0
                || schema.Enum?.Count > 0
                || schema.OneOf?.Count > 0
                || schema.AnyOf?.Count > 0
                || schema.AllOf?.Count > 0
                || schema.Items != null)
            {
                return false;
            }

            // A oneOf or anyOf that is present but empty is refused here; ObjectRule accepts
            // those.
            if ((schema.OneOf != null && schema.OneOf.Count == 0) || (schema.AnyOf != null && schema.AnyOf.Count == 0))
            {
                return false;
            }

            // Here the type is always empty. Example: {format: "uuid"} fails IsBareObject for its
            // format, then IsLooseUntyped accepts it; {not: {...}} fails both helpers and is not
            // matched.
            return IsLooseUntyped(schema) || IsUntypedMap(schema);
        }

        public SchemaKind GetKind(OpenApiSchema schema)
        {
            return SchemaKind.FreeForm;
        }

        /// <summary>
        /// 没有任何结构或约束的 object（或无类型）schema
        /// </summary>
        private bool IsBareObject(OpenApiSchema schema)
        {
            if (schema.Properties?.Count > 0)
            {
                return false;
            }

            // Any type other than "object" disqualifies; an untyped schema goes on to the checks
            // below.
            if (!string.IsNullOrEmpty(schema.Type) && schema.Type != "object")
            {
                return false;
            }

            // Only a typed object is disqualified by additionalProperties, required names,
            // property counts or a discriminator; an untyped schema with only additionalProperties
            // still passes.
            if (schema.Type == "object"
                && (schema.AdditionalProperties != null
                    || schema.Required?.Count > 0
                    || schema.MinProperties.HasValue
                    || schema.MaxProperties.HasValue
                    || schema.Discriminator != null))
            {
                return false;
            }

            // Reference, description and title are not checked, so a bare $ref or a described but
            // otherwise empty schema counts as bare.
            return IsNullOrEmpty(schema.Enum)
                && IsNullOrEmpty(schema.OneOf)
                && IsNullOrEmpty(schema.AnyOf)
                && IsNullOrEmpty(schema.AllOf)
                && schema.Items == null
                && schema.Not == null
                && schema.Xml == null
                && schema.ExternalDocs == null
                && !schema.Minimum.HasValue
                && !schema.Maximum.HasValue
                && !schema.MinLength.HasValue
                && !schema.MaxLength.HasValue
                && !schema.MinItems.HasValue
                && !schema.MaxItems.HasValue
                && string.IsNullOrEmpty(schema.Pattern)
                && string.IsNullOrEmpty(schema.Format);
        }

        /// <summary>
        /// 无类型的 schema；完全空白时只有带 format 才算
        /// </summary>
        private bool IsLooseUntyped(OpenApiSchema schema)
        {
            if (!string.IsNullOrEmpty(schema.Type))
            {
                return false;
            }

            // Blank means these members are null, not merely empty; an empty collection makes the
            // schema not blank.
            bool blank = schema.Properties == null
                && schema.AdditionalProperties == null
                && schema.Items == null
                && schema.OneOf == null
                && schema.AnyOf == null
                && schema.AllOf == null
                && schema.Enum == null
                && schema.Reference == null
                && !schema.Nullable
                && !schema.MinLength.HasValue
                && !schema.MaxLength.HasValue
                && string.IsNullOrEmpty(schema.Pattern)
                && !schema.Minimum.HasValue
                && !schema.Maximum.HasValue
                && string.IsNullOrEmpty(schema.Description)
                && string.IsNullOrEmpty(schema.Title)
                && schema.Default == null;

            // A non-blank schema matches; a blank one matches only with a format. Example:
            // {minimum: 1} is not blank and matches.
            return !blank || !string.IsNullOrEmpty(schema.Format);
        }

        /// <summary>
        /// 无类型、只有 additionalProperties 的 schema
        /// </summary>
        private bool IsUntypedMap(OpenApiSchema schema)
        {
            return string.IsNullOrEmpty(schema.Type)
                && IsNullOrEmpty(schema.Properties)
                && schema.AdditionalProperties != null
                && IsNullOrEmpty(schema.Enum)
                && IsNullOrEmpty(schema.OneOf)
                && IsNullOrEmpty(schema.AnyOf)
                && IsNullOrEmpty(schema.AllOf)
                && schema.Items == null
                && schema.Reference == null;
        }

        private static bool IsNullOrEmpty<T>(ICollection<T> items)
        {
            return items == null || items.Count == 0;
        }
    }
}
