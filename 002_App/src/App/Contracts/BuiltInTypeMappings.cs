/*
 * Maps CLR types to TypeScript type names, each with a date flag, and answers whether a type has a
 * mapping, is numeric or is a date. The mapping table is static. GetMappings hands out a fresh
 * list over it and, once options have been supplied through SetProvider, first rewrites the name
 * of the object row from the options' Formatter. HasMapping goes through GetMappings, so it sees
 * the same rewrite. IsNumeric and IsDate never read the table: they check their own type sets
 * after unwrapping Nullable<T>.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Reflection.Proxies;

namespace App.Contracts
{
    internal static class BuiltInTypeMappings
    {
        /// <summary>
        /// Stays null until SetProvider is called, and while it is null the object row's name is
        /// left as it is. Being static, one value is shared by every caller.
        /// </summary>
        private static IEngineOptions s_Options;
        /// <summary>
        /// Each row pairs a CLR type with its TypeScript name, and nullable value types get their
        /// own rows mapped to the same name as the plain type. byte[], Guid and char map to string,
        /// BigInteger to bigint, and the four date types to Date with IsDate set. The object row is
        /// the one the Formatter switch rewrites.
        /// </summary>
        private static readonly List<MappingEntry> s_TypeScriptTypeBindings = new()
        {
            new MappingEntry
            {
                ClrType = typeof(void),
                TypeScriptName = "void",
                IsDate = false
            },
            new MappingEntry
            {
                ClrType = typeof(string),
                TypeScriptName = "string",
                IsDate = false
            },
            new MappingEntry
            {
                ClrType = typeof(int),
                TypeScriptName = "number",
                IsDate = false
            },
            new MappingEntry
            {
                ClrType = typeof(int?),
                TypeScriptName = "number",
                IsDate = false
            },
            new MappingEntry
            {
                ClrType = typeof(uint),
                TypeScriptName = "number",
                IsDate = false
            },
            new MappingEntry
            {
                ClrType = typeof(uint?),
                TypeScriptName = "number",
                IsDate = false
            },
            new MappingEntry
            {
                ClrType = typeof(float),
                TypeScriptName = "number",
                IsDate = false
            },
            new MappingEntry
            {
                ClrType = typeof(float?),
                TypeScriptName = "number",
                IsDate = false
            },
            new MappingEntry
            {
                ClrType = typeof(bool),
                TypeScriptName = "boolean",
                IsDate = false
            },
            new MappingEntry
            {
                ClrType = typeof(bool?),
                TypeScriptName = "boolean",
                IsDate = false
            },
            new MappingEntry
            {
                ClrType = typeof(byte[]),
                TypeScriptName = "string",
                IsDate = false
            },
            new MappingEntry
            {
                ClrType = typeof(long),
                TypeScriptName = "number",
                IsDate = false
            },
            new MappingEntry
            {
                ClrType = typeof(long?),
                TypeScriptName = "number",
                IsDate = false
            },
            new MappingEntry
            {
                ClrType = typeof(ulong),
                TypeScriptName = "number",
                IsDate = false
            },
            new MappingEntry
            {
                ClrType = typeof(ulong?),
                TypeScriptName = "number",
                IsDate = false
            },
            new MappingEntry
            {
                ClrType = typeof(short),
                TypeScriptName = "number",
                IsDate = false
            },
            new MappingEntry
            {
                ClrType = typeof(short?),
                TypeScriptName = "number",
                IsDate = false
            },
            new MappingEntry
            {
                ClrType = typeof(ushort),
                TypeScriptName = "number",
                IsDate = false
            },
            new MappingEntry
            {
                ClrType = typeof(ushort?),
                TypeScriptName = "number",
                IsDate = false
            },
            new MappingEntry
            {
                ClrType = typeof(DateTime),
                TypeScriptName = "Date",
                IsDate = true
            },
            new MappingEntry
            {
                ClrType = typeof(DateTime?),
                TypeScriptName = "Date",
                IsDate = true
            },
            new MappingEntry
            {
                ClrType = typeof(DateTimeOffset),
                TypeScriptName = "Date",
                IsDate = true
            },
            new MappingEntry
            {
                ClrType = typeof(DateTimeOffset?),
                TypeScriptName = "Date",
                IsDate = true
            },
            new MappingEntry
            {
                ClrType = typeof(Guid),
                TypeScriptName = "string",
                IsDate = false
            },
            new MappingEntry
            {
                ClrType = typeof(Guid?),
                TypeScriptName = "string",
                IsDate = false
            },
            new MappingEntry
            {
                ClrType = typeof(decimal),
                TypeScriptName = "number",
                IsDate = false
            },
            new MappingEntry
            {
                ClrType = typeof(decimal?),
                TypeScriptName = "number",
                IsDate = false
            },
            new MappingEntry
            {
                ClrType = typeof(double),
                TypeScriptName = "number",
                IsDate = false
            },
            new MappingEntry
            {
                ClrType = typeof(double?),
                TypeScriptName = "number",
                IsDate = false
            },
            new MappingEntry
            {
                ClrType = typeof(byte),
                TypeScriptName = "number",
                IsDate = false
            },
            new MappingEntry
            {
                ClrType = typeof(byte?),
                TypeScriptName = "number",
                IsDate = false
            },
            new MappingEntry
            {
                ClrType = typeof(sbyte),
                TypeScriptName = "number",
                IsDate = false
            },
            new MappingEntry
            {
                ClrType = typeof(sbyte?),
                TypeScriptName = "number",
                IsDate = false
            },
            new MappingEntry
            {
                ClrType = typeof(char),
                TypeScriptName = "string",
                IsDate = false
            },
            new MappingEntry
            {
                ClrType = typeof(char?),
                TypeScriptName = "string",
                IsDate = false
            },
            new MappingEntry
            {
                ClrType = typeof(System.Numerics.BigInteger),
                TypeScriptName = "bigint",
                IsDate = false
            },
            new MappingEntry
            {
                ClrType = typeof(object),
                TypeScriptName = "unknown",
                IsDate = false
            }
        };
        /// <summary>
        /// Used only by IsNumeric. It covers the numeric primitives plus decimal, but not char or
        /// BigInteger, even though BigInteger has a table row.
        /// </summary>
        private static readonly Type[] s_DoubleTypes = [typeof(int), typeof(short), typeof(long), typeof(uint), typeof(byte), typeof(ushort), typeof(ulong), typeof(float), typeof(sbyte), typeof(double), typeof(decimal)];

        /// <summary>
        /// Replaces the options for all later calls; passing null turns the object-name rewrite off
        /// again.
        /// </summary>
        public static void SetProvider(IEngineOptions options)
        {
            s_Options = options;
        }

        public static List<MappingEntry> GetMappings()
        {
            return GetTypeScriptTypeBindings();
        }

        private static List<MappingEntry> GetTypeScriptTypeBindings()
        {
            // The list is new, but its MappingEntry objects are the ones in the static table
            // because MappingEntry is a class. A name set below therefore also lands in
            // s_TypeScriptTypeBindings and is seen by later calls, even after the options are
            // cleared.
            var ret = new List<MappingEntry>(s_TypeScriptTypeBindings);

            // Read once into a local so the null check and the switch see the same value.
            var options = s_Options;

            if (options is not null)
            {
                // Matches only a row whose ClrType is exactly object; if there is none, the list
                // is returned unchanged.
                var unknownTypeSetup = ret.FirstOrDefault(type => type.ClrType == typeof(object));

                if (unknownTypeSetup is not null)
                {
                    // Every branch, default included, sets IsDate false, and only the name
                    // differs. A Formatter value not listed here, such as an undefined cast, falls
                    // back to unknown.
                    switch (options.Formatter)
                    {
                    case MatchScope.unknown:
                        unknownTypeSetup.TypeScriptName = "unknown";
                        unknownTypeSetup.IsDate = false;
                        break;
                    case MatchScope.any:
                        unknownTypeSetup.TypeScriptName = "any";
                        unknownTypeSetup.IsDate = false;
                        break;
                    case MatchScope.@object:
                        unknownTypeSetup.TypeScriptName = "object";
                        unknownTypeSetup.IsDate = false;
                        break;
                    case MatchScope.never:
                        unknownTypeSetup.TypeScriptName = "never";
                        unknownTypeSetup.IsDate = false;
                        break;
                    default:
                        unknownTypeSetup.TypeScriptName = "unknown";
                        unknownTypeSetup.IsDate = false;
                        break;
                    }
                }
            }

            return ret;
        }

        public static bool HasMapping(Type netType)
        {
            // Rebuilds the list on each call and compares each row's ClrType with netType through
            // TypeExtensions.IsEquivalentTo, returning true as soon as one row matches.
            return GetMappings().Any(type => App.Reflection.Proxies.TypeExtensions.IsEquivalentTo(type.ClrType, netType));
        }

        public static bool IsNumeric(Type netType)
        {
            // Unwraps Nullable<T> first, so int? is checked as int. Example: typeof(long?) gives
            // long, which is in s_DoubleTypes, so the result is true; typeof(char) has no
            // underlying type and is not in the array, so the result is false.
            var underlyingType = Nullable.GetUnderlyingType(netType);

            if (underlyingType != null)
            {
                return s_DoubleTypes.Contains(underlyingType);
            }

            return s_DoubleTypes.Contains(netType);
        }

        public static bool IsDate(Type netType)
        {
            // Only DateTime and DateTime? count. DateTimeOffset and DateTimeOffset? return false
            // here, although their table rows have IsDate true.
            var underlyingType = Nullable.GetUnderlyingType(netType);

            var dateType = typeof(DateTime);

            if (underlyingType != null)
            {
                return underlyingType == dateType;
            }

            return netType == dateType;
        }
    }
}
