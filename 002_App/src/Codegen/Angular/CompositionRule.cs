/*
 * Classifies oneOf or anyOf schemas as Composition, declining any schema that also has properties.
 */
using App.Documents;
using Codegen.Core;
using Microsoft.OpenApi.Models;

namespace Codegen.Angular
{
    /// <summary>
    /// oneOf/anyOf 组合（联合类型）识别规则
    /// </summary>
    internal class CompositionRule : IEnumStrategy
    {
        public int Priority => 80;

        public bool Matches(OpenApiSchema schema)
        {
            return IsComposition(schema);
        }

        public SchemaKind GetKind(OpenApiSchema schema)
        {
            return SchemaKind.Composition;
        }

        /// <summary>
        /// allOf alone never counts, and an empty oneOf or anyOf list fails the count check, so
        /// only a non-empty oneOf or anyOf without properties matches.
        /// </summary>
        private bool IsComposition(OpenApiSchema schema)
        {
            // 带属性的schema按对象模型处理
            if (schema.Properties?.Count > 0)
            {
                return false;
            }

            // 只有 oneOf/anyOf 生成联合类型，仅含 allOf 的交给对象模型规则
            return schema.OneOf?.Count > 0 || schema.AnyOf?.Count > 0;
        }
    }
}
