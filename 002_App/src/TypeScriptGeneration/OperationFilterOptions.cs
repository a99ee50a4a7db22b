/*
 * Holds operation-filter settings and a converter that turns OpenAPI schema, property, path, tag
 * and primitive type names into identifiers for generated TypeScript. OperationFilterOptions is a
 * plain settings holder: filtering starts disabled, both filter delegates start null, and the type
 * map starts empty. NameConverter keeps no state besides the components model, which only
 * IsReservedName reads.
 */
using Abstractions;
using EvteNia.OpenApi.Models;
using System;
using System.Linq;
using System.Text;

namespace TypeScriptGeneration
{
    internal class OperationFilterOptions : IFilterProvider
    {
        public bool IsEnabled { get; set; } = false;
        public Func<IOperationContext, bool> OperationFilter { get; set; }
        public Func<IHeaderFilterContext, bool> HeaderFilter { get; set; }
        /// <summary>
        /// Keys pair an OpenAPI type with its format, for example ("string", "uuid"), and map them
        /// to a CLR type.
        /// </summary>
        public Dictionary<(string OpenApiType, string Format), Type> TypeMappings { get; set; } = new Dictionary<(string OpenApiType, string Format), Type>();
    }

    internal class NameConverter : INameFormatter
    {
        private readonly ComponentsModel components;

        public NameConverter(ComponentsModel components)
        {
            this.components = components;
        }

        /// <summary>
        /// Splits on underscores, hyphens and spaces and raises only each part's first letter, so
        /// "user_profile-item" becomes "UserProfileItem" while "petID" stays "PetID".
        /// </summary>
        public string FormatSchemaName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;

            var parts = name.Split(new[] { '_', '-', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < parts.Length; i++)
            {
                if (parts[i].Length > 0)
                {
                    parts[i] = char.ToUpperInvariant(parts[i][0]) + parts[i].Substring(1);
                }
            }
            return string.Join("", parts);
        }

        /// <summary>
        /// Inserts a hyphen before every capital after the first character and lowercases the rest,
        /// so "petName" becomes "pet-name" and "ID" becomes "i-d".
        /// </summary>
        public string FormatPropertyName(string path)
        {
            if (string.IsNullOrEmpty(path))
                return path;

            var sb = new StringBuilder();
            for (int i = 0; i < path.Length; i++)
            {
                if (i > 0 && char.IsUpper(path[i]))
                {
                    sb.Append('-');
                }
                sb.Append(char.ToLowerInvariant(path[i]));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Same walk with underscores: "getPetById" becomes "get_pet_by_id".
        /// </summary>
        public string FormatPathName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;

            var sb = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                if (i > 0 && char.IsUpper(name[i]))
                {
                    sb.Append('_');
                }
                sb.Append(char.ToLowerInvariant(name[i]));
            }
            return sb.ToString();
        }

        public string FormatTagName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;

            // Handle special characters that are not allowed in TypeScript identifiers
            name = name.Replace("{", "")
                      .Replace("}", "")
                      .Replace("[", "")
                      .Replace("]", "")
                      .Replace("(", "")
                      .Replace(")", "")
                      .Replace("!", "")
                      .Replace("@", "At")
                      .Replace("#", "")
                      .Replace("%", "Percent")
                      .Replace("^", "")
                      .Replace("&", "And")
                      .Replace("*", "Star")
                      .Replace("+", "Plus")
                      .Replace("=", "Equals")
                      .Replace("|", "Or")
                      .Replace("\\", "")
                      .Replace("/", "")
                      .Replace("?", "")
                      .Replace("<", "")
                      .Replace(">", "")
                      .Replace(",", "")
                      .Replace(".", "_")
                      .Replace(":", "")
                      .Replace(";", "")
                      .Replace("'", "")
                      .Replace("\"", "")
                      .Replace("`", "")
                      .Replace("~", "");

            // Ensure we don't have empty string
            if (string.IsNullOrWhiteSpace(name))
                return "UnnamedType";

            // Ensure it starts with a letter or underscore
            if (char.IsDigit(name[0]))
            {
                // Handle specific HTTP status codes
                if (name.Length == 3 && int.TryParse(name, out int statusCode))
                {
                    return statusCode switch
                    {
                        400 => "BadRequest",
                        401 => "Unauthorized",
                        403 => "Forbidden",
                        404 => "NotFound",
                        409 => "Conflict",
                        422 => "UnprocessableEntity",
                        500 => "InternalServerError",
                        502 => "BadGateway",
                        503 => "ServiceUnavailable",
                        _ => $"HttpStatus{statusCode}"
                    };
                }

                return "Type" + name;
            }

            if (name.Contains("."))
            {
                return string.Concat(name.Split('.').Select(FormatSchemaName));
            }

            // Dots were already turned into underscores above, so "v1.pets" reaches this branch
            // and becomes "V1Pets", and "pet store" becomes "PetStore".
            if (name.Contains("_") || name.Contains("-") || name.Contains(" "))
            {
                return FormatSchemaName(name);
            }

            // Convert to PascalCase
            if (name.Length > 0 && char.IsLower(name[0]))
            {
                return char.ToUpper(name[0]) + name.Substring(1);
            }

            return name;
        }

        public string FormatKeyName(string baseSuffix)
        {
            // Prefixes the suffix as given, so "Pet" becomes "DeletedPet".
            return "Deleted" + baseSuffix;
        }

        public string FormatValueName(string type)
        {
            if (string.IsNullOrEmpty(type))
                return type;

            // Matching is case-insensitive: "INTEGER" gives "number" and "array" gives "any[]".
            // Anything else is treated as a schema name, so "pet_type" gives "PetType".
            return type.ToLowerInvariant() switch
            {
                "string" => "string",
                "number" => "number",
                "integer" => "number",
                "boolean" => "boolean",
                "object" => "object",
                "array" => "any[]",
                "any" => "any",
                "unknown" => "unknown",
                "void" => "void",
                "never" => "never",
                _ => FormatSchemaName(type)
            };
        }

        public bool IsReservedName(string referenceName)
        {
            // The first letter is lowered to rebuild the schema id, so "Pet" is looked up as
            // "#/components/schemas/pet". The union and polymorphic maps are compared against the
            // name as given.
            var normalizedName = Char.ToLowerInvariant(referenceName[0]) + referenceName.Substring(1);
            var schemaId = $"#/components/schemas/{normalizedName}";
            return components.CircularReferences.ContainsKey(schemaId) ||
                   components.UnionTypes.Any(kvp => kvp.Value.Item1 == referenceName) ||
                   components.PolymorphicDerivatives.Any(kvp => kvp.Value.Item1 == referenceName);
        }
    }
}
