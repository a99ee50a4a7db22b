/*
 * Classifies a schema as Array when its type is "array" or when it has an Items schema, even with
 * no type given.
 */
using App.Documents;
using Codegen.Core;
using Microsoft.OpenApi.Models;

namespace Codegen.Angular
{
    /// <summary>
    /// 数组 schema 识别规则
    /// </summary>
    internal class ArrayRule : IEnumStrategy
    {
        public int Priority => 90;

        public bool Matches(OpenApiSchema schema)
        {
            return schema.Type == "array" || schema.Items != null;
        }

        public SchemaKind GetKind(OpenApiSchema schema)
        {
            return SchemaKind.Array;
        }
    }
}
