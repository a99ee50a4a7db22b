/*
 * Classifies string, number, integer and boolean schemas as primitives and splits them by whether
 * they carry constraints: ConstrainedPrimitive when they do, Primitive otherwise.
 */
using App.Documents;
using Codegen.Core;
using Microsoft.OpenApi.Models;

namespace Codegen.Angular
{
    /// <summary>
    /// 原始类型 schema 识别规则，区分带约束与不带约束的原始类型
    /// </summary>
    internal class PrimitiveRule : IEnumStrategy
    {
        public int Priority => 60;

        public bool Matches(OpenApiSchema schema)
        {
            // Other types, including "null", "array" and "object", and an empty type, do not
            // match.
            return !string.IsNullOrEmpty(schema.Type) && IsPrimitiveType(schema.Type);
        }

        public SchemaKind GetKind(OpenApiSchema schema)
        {
            return HasConstraints(schema) ? SchemaKind.ConstrainedPrimitive : SchemaKind.Primitive;
        }

        private bool IsPrimitiveType(string type)
        {
            return type == "string" || type == "number" || type == "integer" || type == "boolean";
        }

        private bool HasConstraints(OpenApiSchema schema)
        {
            // A format counts as a constraint: {type: "string", format: "date-time"} gives
            // ConstrainedPrimitive, while a plain {type: "integer"} gives Primitive.
            if (schema.Type == "string")
            {
                return schema.MinLength.HasValue
                    || schema.MaxLength.HasValue
                    || !string.IsNullOrEmpty(schema.Pattern)
                    || !string.IsNullOrEmpty(schema.Format);
            }

            if (schema.Type == "number" || schema.Type == "integer")
            {
                return schema.Minimum.HasValue
                    || schema.Maximum.HasValue
                    || schema.ExclusiveMinimum.HasValue
                    || schema.ExclusiveMaximum.HasValue
                    || schema.MultipleOf.HasValue
                    || !string.IsNullOrEmpty(schema.Format);
            }

            // Boolean schemas never count as constrained, and enum values are not treated as a
            // constraint here.
            return false;
        }
    }
}
