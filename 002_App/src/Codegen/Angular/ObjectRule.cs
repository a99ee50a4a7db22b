/*
 * Classifies as Object a schema with properties, type "object", any allOf part, or a oneOf or
 * anyOf list that is present but empty.
 */
using App.Documents;
using Codegen.Core;
using Microsoft.OpenApi.Models;

namespace Codegen.Angular
{
    /// <summary>
    /// 对象 schema 识别规则
    /// </summary>
    internal class ObjectRule : IEnumStrategy
    {
        public int Priority => 40;

        public bool Matches(OpenApiSchema schema)
        {
            if (schema.Properties?.Count > 0)
            {
                return true;
            }

            if (schema.Type == "object")
            {
                return true;
            }

            // Any allOf part is enough, even with no type or properties.
            if (schema.AllOf?.Count > 0)
            {
                return true;
            }

            // 空的 oneOf/anyOf 也按对象处理
            return (schema.OneOf != null && schema.OneOf.Count == 0)
                || (schema.AnyOf != null && schema.AnyOf.Count == 0);
        }

        public SchemaKind GetKind(OpenApiSchema schema)
        {
            return SchemaKind.Object;
        }
    }
}
