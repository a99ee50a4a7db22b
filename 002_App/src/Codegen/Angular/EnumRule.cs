/*
 * Classifies any schema with at least one enum value as Enum, whatever its type; a null or empty
 * enum list does not match.
 */
using App.Documents;
using Codegen.Core;
using Microsoft.OpenApi.Models;

namespace Codegen.Angular
{
    /// <summary>
    /// 枚举 schema 识别规则
    /// </summary>
    internal class EnumRule : IEnumStrategy
    {
        public int Priority => 70;

        public bool Matches(OpenApiSchema schema)
        {
            return schema.Enum?.Count > 0;
        }

        public SchemaKind GetKind(OpenApiSchema schema)
        {
            return SchemaKind.Enum;
        }
    }
}
