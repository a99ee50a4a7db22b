/*
 * Turns a type name into a value an expression writer can bind. Primitive-like names give a .NET
 * Type, TypeScript built-ins and types registered in ComponentsModel give the name string itself,
 * and everything else gives typeof(object). ResolveTypeReference tries these in that order, so
 * "string" becomes typeof(string) before the built-in check is reached. A name counts as
 * registered if it is in the model, alias or dictionary name sets, or if it equals the PascalCase
 * form of the last segment of any schema reference key.
 */
using System;
using System.Linq;
using Abstractions;

namespace TypeScriptGeneration
{
    internal class TypeResolver : IPrimitiveMapper
    {
        private readonly ComponentsModel _components;

        public TypeResolver(ComponentsModel components)
        {
            _components = components ?? throw new ArgumentNullException(nameof(components));
        }
        
        /// <summary>
        /// The result is either a Type or a string, so callers have to test which one they got;
        /// null or empty names give typeof(object).
        /// </summary>
        public object ResolveTypeReference(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
                return typeof(object);

            var type = GetPrimitiveType(typeName);

            if (type != null)
            {
                return type;
            }

            // Built-in names are matched case-sensitively, unlike GetPrimitiveType, so "Blob"
            // resolves to the string "Blob", while "blob" falls through to the registration check
            // and, if that fails, to typeof(object).
            if (IsBuiltInTypeName(typeName))
            {
                return typeName;
            }

            if (IsRegisteredTypeName(typeName))
            {
                return typeName;
            }

            return typeof(object);
        }

        /// <summary>
        /// Matching is case-insensitive, and several spellings share one type: "int64" and "long"
        /// both give long, and "uuid" gives Guid. Null input reaches the default arm and returns
        /// null.
        /// </summary>
        public Type GetPrimitiveType(string typeName)
        {
            return typeName?.ToLowerInvariant() switch
            {
                "string" => typeof(string),
                "number" => typeof(double),
                "integer" => typeof(int),
                "boolean" => typeof(bool),
                "bool" => typeof(bool),
                "float" => typeof(float),
                "double" => typeof(double),
                "long" => typeof(long),
                "int32" => typeof(int),
                "int64" => typeof(long),
                "date" => typeof(DateTime),
                "datetime" => typeof(DateTime),
                "date-time" => typeof(DateTime),
                "guid" => typeof(Guid),
                "uuid" => typeof(Guid),
                "decimal" => typeof(decimal),
                "byte" => typeof(byte),
                "binary" => typeof(byte[]),
                "any" => typeof(object),
                "object" => typeof(object),
                _ => null
            };
        }

        public bool IsBuiltInTypeName(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
                return false;

            return typeName switch
            {
                "string" => true,
                "number" => true,
                "boolean" => true,
                "any" => true,
                "unknown" => true,
                "void" => true,
                "never" => true,
                "object" => true,
                "null" => true,
                "undefined" => true,
                "bigint" => true,
                "symbol" => true,
                "Blob" => true,
                "File" => true,
                "FormData" => true,
                "ArrayBuffer" => true,
                "DataView" => true,
                "Date" => true,
                "Error" => true,
                "RegExp" => true,
                "Promise" => true,
                "Map" => true,
                "Set" => true,
                "WeakMap" => true,
                "WeakSet" => true,
                _ => false
            };
        }

        public bool IsRegisteredTypeName(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
                return false;

            if (_components.ModelNames.Contains(typeName))
                return true;

            if (_components.AliasNames.Contains(typeName))
                return true;

            if (_components.DictionaryNames.Contains(typeName))
                return true;

            // Example: the key "#/components/schemas/pet_item" has the last segment "pet_item",
            // which ToPascalCase turns into "PetItem", so "PetItem" counts as registered. Every
            // key is scanned on each call.
            if (_components.SchemaReferences.Keys.Any(key =>
            {
                var parts = key.Split('/');

                if (!parts.Any())
                {
                    return false;
                }

                var last = parts.Last();

                var normalized = ToPascalCase(last);

                // An empty last segment, as in a key ending with '/', or one made only of '_', '-'
                // or '.', normalizes to an empty string and never matches.
                if (string.IsNullOrEmpty(normalized))
                {
                    return false;
                }

                return normalized == typeName;
            }))
                return true;

            return false;
        }
        
        /// <summary>
        /// Splits on '_', '-' and '.', drops empty pieces, and upper-cases only the first letter of
        /// each piece while leaving the rest untouched: "order-line.v2" gives "OrderLineV2", and
        /// "XML_id" gives "XMLId".
        /// </summary>
        public string ToPascalCase(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            var parts = value.Split(new[] { '_', '-', '.' }, StringSplitOptions.RemoveEmptyEntries);

            return string.Concat(parts.Select(p => char.ToUpperInvariant(p[0]) + (p.Length > 1 ? p.Substring(1) : "")));
        }
    }
}
