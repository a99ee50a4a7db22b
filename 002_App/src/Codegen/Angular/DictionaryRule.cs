/*
 * Classifies as Dictionary a schema that has additionalProperties, no properties and no oneOf,
 * anyOf or allOf, provided the value schema carries some type or structure information.
 */
using App.Documents;
using Codegen.Core;
using Microsoft.OpenApi.Models;

namespace Codegen.Angular
{
    /// <summary>
    /// 只有 additionalProperties 的字典 schema 识别规则
    /// </summary>
    internal class DictionaryRule : IEnumStrategy
    {
        public int Priority => 50;

        public bool Matches(OpenApiSchema schema)
        {
            if (schema.AdditionalProperties == null)
            {
                return false;
            }

            if (schema.Properties != null && schema.Properties.Count > 0)
            {
                return false;
            }

            // Example: additionalProperties {type: string} matches, while an empty value schema {}
            // fails IsTypedValueSchema and is left to the other rules.
            return !HasComposition(schema) && IsTypedValueSchema(schema.AdditionalProperties);
        }

        public SchemaKind GetKind(OpenApiSchema schema)
        {
            return SchemaKind.Dictionary;
        }

        private bool HasComposition(OpenApiSchema schema)
        {
            return schema.OneOf?.Count > 0 || schema.AnyOf?.Count > 0 || schema.AllOf?.Count > 0;
        }

        /// <summary>
        /// 值 schema 是否带有类型、引用或结构信息
        /// </summary>
        private bool IsTypedValueSchema(OpenApiSchema valueSchema)
        {
            if (!string.IsNullOrEmpty(valueSchema.Type) || valueSchema.Reference != null)
            {
                return true;
            }

            if (valueSchema.Properties?.Count > 0
                || valueSchema.OneOf?.Count > 0
                || valueSchema.AnyOf?.Count > 0
                || valueSchema.AllOf?.Count > 0
                || valueSchema.Enum?.Count > 0)
            {
                return true;
            }

            // Items alone is enough, so a value schema with only items counts as typed; one with
            // only a description or format does not.
            return valueSchema.Items != null;
        }
    }
}
