/*
 * Turns OpenAPI references, types and names into names used in generated code. It extracts the
 * last segment of a reference, builds component reference strings, maps type and format pairs to
 * type names, decides whether a schema is used by reference, and cleans names into identifiers or
 * PascalCase. Only MapSchemaType reads the options; the other methods depend on their arguments
 * alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Abstractions;
using App.Contracts;
using Codegen.Core;
using Microsoft.OpenApi.Models;

namespace Codegen.Angular
{
    /// <summary>
    /// schema 名称与引用路径的辅助工具
    /// </summary>
    internal class SchemaNameHelper : IReferenceNamer
    {
        /// <summary>
        /// May be null; MapSchemaType then skips custom mappings and uses its defaults.
        /// </summary>
        private readonly FilterOptions options;

        /// <summary>
        /// options brings the type mappings; the helpers that make their own instance pass none.
        /// </summary>
        public SchemaNameHelper(FilterOptions options = null)
        {
            this.options = options;
        }

        /// <summary>
        /// The registered primitive a mapped CLR type is written as: its TypeScript name, except that
        /// long becomes bigint, since a JavaScript number cannot hold every 64-bit integer.
        /// </summary>
        public static string MappedTypeName(Type clrType)
        {
            // Every other type is looked up with First, which throws InvalidOperationException
            // when no built-in mapping has that CLR type.
            return clrType == typeof(long) ? TypeScriptKeywords.BigInt : BuiltInTypeMappings.GetMappings().First(mapping => mapping.ClrType == clrType).TypeScriptName;
        }

        /// <summary>
        /// 从引用路径或带前缀的名称中取出最后一段作为名称
        /// </summary>
        public string ExtractName(string reference)
        {
            if (string.IsNullOrEmpty(reference))
            {
                return "Unknown";
            }

            // "#/components/schemas/Pet" 或其他带路径的名称
            if (reference.StartsWith("#/") || reference.Contains("/"))
            {
                // Any slash wins over underscores: "#/components/schemas/Pet" gives "Pet", "a_b/c"
                // gives "c", and a trailing slash gives an empty string.
                string[] segments = reference.Split('/');
                return segments[segments.Length - 1];
            }

            if (reference.Contains("_"))
            {
                // Without a slash, the part after the last underscore is kept: "Api_Pet" gives
                // "Pet".
                string[] parts = reference.Split('_');
                return parts[parts.Length - 1];
            }

            return reference;
        }

        /// <summary>
        /// 将 OpenAPI 的 type/format 映射为生成使用的类型名
        /// </summary>
        public string MapSchemaType(string type, string format = null)
        {
            // A type mapping for the pair comes before the defaults below.
            string mapped = options?.MappedTypeName(type, format);
            if (mapped != null)
            {
                return mapped;
            }
            // Example: ("string", "date") gives "Date"; ("integer", "int64") gives "number" but
            // ("integer", null) stays "integer"; a null or unknown type such as "file" throws
            // NotSupportedException.
            switch (type)
            {
                case "string":
                    return format == "date-time" || format == "date" ? "Date" : "string";
                case "integer":
                    return format == "int64" || format == "int32" ? "number" : "integer";
                case "number":
                    return "number";
                case "boolean":
                case "array":
                case "object":
                case "null":
                    return type;
                default:
                    throw new NotSupportedException("Unsupported OpenAPI type: " + type);
            }
        }

        /// <summary>
        /// 由引用类型与 id 拼出 "#/components/{folder}/{id}"
        /// </summary>
        public string BuildComponentRef(ReferenceType? referenceType, string id)
        {
            // Example: (Schema, "Pet") gives "#/components/schemas/Pet"; a missing type or an
            // empty id gives null instead of a partial path.
            if (!referenceType.HasValue || string.IsNullOrEmpty(id))
            {
                return null;
            }

            string folder = GetComponentFolder(referenceType.Value);
            return "#/components/" + folder + "/" + id;
        }

        /// <summary>
        /// 引用类型在 components 下对应的目录名
        /// </summary>
        public string GetComponentFolder(ReferenceType referenceType)
        {
            switch (referenceType)
            {
                case ReferenceType.Schema:
                    return "schemas";
                case ReferenceType.Response:
                    return "responses";
                case ReferenceType.Parameter:
                    return "parameters";
                case ReferenceType.Example:
                    return "examples";
                case ReferenceType.RequestBody:
                    return "requestBodies";
                case ReferenceType.Header:
                    return "headers";
                case ReferenceType.SecurityScheme:
                    return "securitySchemes";
                case ReferenceType.Link:
                    return "links";
                case ReferenceType.Callback:
                    return "callbacks";
                // Reference types without a case here also map to "schemas".
                default:
                    return "schemas";
            }
        }

        /// <summary>
        /// 判断 schema 是否应以引用方式使用，而不是内联展开
        /// </summary>
        public bool RequiresReference(OpenApiSchema schema)
        {
            if (schema == null)
            {
                return false;
            }

            // Any $ref or enum is used by reference, whatever else the schema holds.
            if (schema.Reference != null)
            {
                return true;
            }

            if (schema.Enum?.Count > 0)
            {
                return true;
            }

            // "null" counts as primitive here, unlike in PrimitiveRule; object, array and untyped
            // schemas fall through to false.
            if (!string.IsNullOrEmpty(schema.Type) && IsPrimitiveTypeName(schema.Type))
            {
                // 带组合的原始类型不作为引用
                bool hasComposition = schema.OneOf?.Count > 0 || schema.AnyOf?.Count > 0 || schema.AllOf?.Count > 0;
                // Example: {type: "string"} gives true, but {type: "string", oneOf: [...]} gives
                // false.
                return !hasComposition;
            }

            return false;
        }

        /// <summary>
        /// 只保留字母、数字和下划线，得到合法的标识符
        /// </summary>
        public string ToIdentifier(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return "Unknown";
            }

            StringBuilder builder = new StringBuilder();
            foreach (char ch in name)
            {
                // char.IsLetterOrDigit also accepts non-ASCII letters and digits, so those are
                // kept.
                if (char.IsLetterOrDigit(ch) || ch == '_')
                {
                    builder.Append(ch);
                }
            }

            string identifier = builder.ToString();
            // A leading digit gets an underscore prefix: "2-step" gives "_2step".
            if (identifier.Length > 0 && char.IsDigit(identifier[0]))
            {
                identifier = "_" + identifier;
            }

            // Input made only of dropped characters gives "UnknownType", unlike null or empty
            // input, which gives "Unknown".
            return identifier.Length == 0 ? "UnknownType" : identifier;
        }

        /// <summary>
        /// 按分隔符和大写字母拆词后转为 PascalCase
        /// </summary>
        public string ToPascalCase(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }

            List<string> words = new List<string>();
            StringBuilder current = new StringBuilder();
            foreach (char ch in name)
            {
                // Separators end the current word and are dropped; consecutive separators add no
                // empty words.
                if (ch == '_' || ch == '-' || ch == ' ' || ch == '.')
                {
                    if (current.Length > 0)
                    {
                        words.Add(current.ToString());
                        current.Clear();
                    }
                }
                else if (char.IsUpper(ch) && current.Length > 0)
                {
                    // An uppercase letter starts a new word, so each capital in a run becomes its
                    // own word: "petID" gives "pet", "I", "D".
                    words.Add(current.ToString());
                    current.Clear();
                    current.Append(ch);
                }
                else
                {
                    current.Append(ch);
                }
            }

            if (current.Length > 0)
            {
                words.Add(current.ToString());
            }

            if (words.Count == 0)
            {
                // Input made only of separators, such as "__", is returned unchanged.
                return name;
            }

            StringBuilder result = new StringBuilder();
            foreach (string word in words)
            {
                // Only the first letter of each word is uppercased and the rest is kept:
                // "user_name" gives "UserName", "petID" gives "PetID".
                result.Append(char.ToUpper(word[0]));
                result.Append(word.Substring(1));
            }

            return result.ToString();
        }

        private bool IsPrimitiveTypeName(string type)
        {
            return type == "string" || type == "number" || type == "integer" || type == "boolean" || type == "null";
        }
    }
}
