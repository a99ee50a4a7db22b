/*
 * Maps schema type names to .NET types and to TypeScript type names. ResolveSchemaType applies the
 * same name-then-format rules as SchemaTypeEmitter's primitive mapping. ToTypeScriptName turns
 * built-in names into TypeScript keywords and sends every other name through the injected
 * formatter, which the constructor requires to be non-null.
 */
using System;
using Abstractions;
using App.Documents;

namespace TypeScriptGeneration
{
    internal class SchemaTypeMapper : ITypeMapper
    {
        private readonly INameFormatter _namingHelper;

        public SchemaTypeMapper(INameFormatter namingHelper)
        {
            _namingHelper = namingHelper ?? throw new ArgumentNullException(nameof(namingHelper));
        }

        /// <summary>
        /// Returns null rather than object for anything it cannot map, leaving the fallback to the
        /// caller; for example, Name "number" with Format "float" gives float, and with no format
        /// it gives double.
        /// </summary>
        public Type ResolveSchemaType(PathEntry schema)
        {
            if (schema == null || schema.Info != SchemaKind.Primitive || schema.PrimitiveInfo == null)
            {
                return null;
            }

            switch (schema.Name?.ToLowerInvariant())
            {
                case "date":
                    return typeof(DateTime);
                case "string":
                    switch (schema.PrimitiveInfo.Format)
                    {
                        case "date":
                        case "date-time":
                            return typeof(DateTime);
                        default:
                            return typeof(string);
                    }
                case "number":
                    return schema.PrimitiveInfo.Format == "float" ? typeof(float) : typeof(double);
                case "integer":
                    return schema.PrimitiveInfo.Format == "int64" ? typeof(long) : typeof(int);
                case "boolean":
                    return typeof(bool);
                case "bigint":
                    return typeof(System.Numerics.BigInteger);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Matching is case-insensitive, so "Integer" gives "number" and "array" gives "any[]"; a
        /// name that matches no arm, such as "Pet", goes to FormatSchemaName. Null or empty input
        /// is returned as it is.
        /// </summary>
        public string ToTypeScriptName(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
            {
                return typeName;
            }

            return typeName.ToLowerInvariant() switch
            {
                "string" => "string",
                "number" => "number",
                "integer" => "number",
                "boolean" => "boolean",
                "object" => "object",
                "array" => "any[]",
                "date" => "Date",
                "datetime" => "Date",
                "any" => "any",
                "unknown" => "unknown",
                "void" => "void",
                "never" => "never",
                _ => _namingHelper.FormatSchemaName(typeName)
            };
        }
    }
}
