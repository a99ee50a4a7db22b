/*
 * Classifies as Reference a schema whose $ref stands alone, with no inline type, properties, enum,
 * composition, items or additionalProperties beside it.
 */
using App.Documents;
using Codegen.Core;
using Microsoft.OpenApi.Models;

namespace Codegen.Angular
{
    /// <summary>
    /// 纯引用（$ref）schema 识别规则
    /// </summary>
    internal class ReferenceRule : IEnumStrategy
    {
        public int Priority => 100;

        public bool Matches(OpenApiSchema schema)
        {
            if (schema.Reference == null)
            {
                return false;
            }

            return IsPureReference(schema);
        }

        public SchemaKind GetKind(OpenApiSchema schema)
        {
            return SchemaKind.Reference;
        }

        /// <summary>
        /// 引用之外没有内联的类型或结构
        /// </summary>
        private bool IsPureReference(OpenApiSchema schema)
        {
            // Members not listed, such as description or nullable, do not stop a match. Example:
            // {$ref, type: "object"} is not pure, because the type is set inline.
            return string.IsNullOrEmpty(schema.Type)
                && (schema.Properties == null || schema.Properties.Count == 0)
                && (schema.Enum == null || schema.Enum.Count == 0)
                && (schema.OneOf == null || schema.OneOf.Count == 0)
                && (schema.AnyOf == null || schema.AnyOf.Count == 0)
                && (schema.AllOf == null || schema.AllOf.Count == 0)
                && schema.Items == null
                && schema.AdditionalProperties == null;
        }
    }
}
