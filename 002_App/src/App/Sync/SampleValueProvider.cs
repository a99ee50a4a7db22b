/*
 * Produces sample values for a type, either empty values (zero, false, null, minimum dates) or
 * non-empty values (one, true, new GUIDs, GUID-text bytes). DateTime and char results are kept
 * distinct across calls by remembering what was already supplied, until ResetUsedValues clears
 * that memory. Types with no rule yield null.
 */
using App.Contracts;
using App.Reflection.Proxies;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace App.Sync
{
    class SampleValueProvider : IInstanceProvider
    {
        /// <summary>
        /// These lists hold supplied values in order; each new date is one tick after the last one
        /// stored.
        /// </summary>
        private readonly List<DateTime> datesAlreadySupplied = new List<DateTime>();
        private readonly List<char> charactersAlreadySupplied = new List<char>();
        public object CreateDefaultValue(Type type, bool empty)
        {
            if(type == typeof(string))
            {
                // Strings always get new GUID text, even when an empty value is requested.
                return Guid.NewGuid().ToString();
            }
            else if(type == typeof(object))
            {
                if(!empty)
                {
                    return new object();
                }

                return null;
            }

            var underlyingType = Nullable.GetUnderlyingType(type);

            bool yieldEmptySampleValue = empty;
            if(yieldEmptySampleValue)
            {
                // For example, an empty int? or byte[] gives null, while an empty int gives 0.
                // Types with no rule in this branch fall through to the checks below.
                if(underlyingType != null || type == typeof(byte[]))
                {
                    return null;
                }
                else if(BuiltInTypeMappings.IsNumeric(type))
                {
                    return GetNumber(type, 0);
                }
                else if(IsTypeOf(type, new[] { typeof(bool) }))
                {
                    return false;
                }
            }
            else
            {
                // A non-empty nullable is handled as its underlying type, so int? receives a boxed
                // int of 1.
                if(underlyingType != null)
                {
                    type = underlyingType;
                }

                var numericTypes = BuiltInTypeMappings.GetMappings()
                    .Where((mapping) => BuiltInTypeMappings.IsNumeric(mapping.ClrType))
                    .Select((mapping) => mapping.ClrType)
                    .ToArray();

                if(IsTypeOf(type, numericTypes))
                {
                    return GetNumber(type, 1);
                }
                else if(IsTypeOf(type, new[] { typeof(bool) }))
                {
                    return true;
                }
                else if(IsTypeOf(type, new[] { typeof(byte[]) }))
                {
                    var randomText = Guid.NewGuid().ToString();
                    return Encoding.UTF8.GetBytes(randomText);
                }
            }

            if (type == typeof(DateTime) || type == typeof(DateTime?))
            {
                if(empty)
                {
                    return DateTime.MinValue;
                }

                // The first call returns MinValue plus 1 tick, the next plus 2 ticks, and so on.
                // An empty request returns MinValue and is not recorded.
                if(datesAlreadySupplied.Any())
                {
                    var nextDate = datesAlreadySupplied.Last().AddTicks(1);
                    datesAlreadySupplied.Add(nextDate);

                    return nextDate;
                }
                else
                {
                    var firstDate = DateTime.MinValue.AddTicks(1);
                    datesAlreadySupplied.Add(firstDate);

                    return firstDate;
                }
            }
            else if(type == typeof(DateTimeOffset))
            {
                // DateTimeOffset values are not tracked, so every non-empty call returns the same
                // value.
                return empty ? DateTimeOffset.MinValue : DateTimeOffset.MinValue.Add(TimeSpan.FromTicks(1));
            }
            else if(type == typeof(char) || underlyingType == typeof(char))
            {
                // Returns the lowest char code not yet supplied: code 0 first, then 1, and so on.
                // Each call scans the list linearly. Once every code has been used, the last one
                // repeats.
                for(var i = 0; i <= char.MaxValue; i++)
                {
                    var character = Convert.ToChar(i);
                    if(!charactersAlreadySupplied.Contains(character))
                    {
                        charactersAlreadySupplied.Add(character);
                        return character;
                    }
                }

                return charactersAlreadySupplied.Last();
            }
            else if(type == typeof(Guid))
            {
                return Guid.NewGuid();
            }
            else if(type.IsEnum)
            {
                // The enum is built from the raw value 0 or 1, whether or not a member defines it.
                return Enum.ToObject(type, empty ? 0 : 1);
            }

            return null;
        }

        public void ResetUsedValues()
        {
            datesAlreadySupplied.Clear();
            charactersAlreadySupplied.Clear();
        }

        private static bool IsTypeOf(Type type, params Type[] types)
        {
            return types.Any((candidate) => candidate == type);
        }

        /// <summary>
        /// Converts value through its string form and the matching Parse. For example,
        /// (typeof(long), 1) gives "1", which parses to 1L. Types not listed return null.
        /// </summary>
        private static object GetNumber(Type type, object value)
        {
            var numberInAString = value?.ToString() ?? "";
            var numberType = Nullable.GetUnderlyingType(type) ?? type;

            if (numberType == typeof(int))
                return int.Parse(numberInAString);
            else if (numberType == typeof(short))
                return short.Parse(numberInAString);
            else if (numberType == typeof(long))
                return long.Parse(numberInAString);
            else if (numberType == typeof(uint))
                return uint.Parse(numberInAString);
            else if (numberType == typeof(byte))
                return byte.Parse(numberInAString);
            else if (numberType == typeof(ushort))
                return ushort.Parse(numberInAString);
            else if (numberType == typeof(ulong))
                return ulong.Parse(numberInAString);
            else if (numberType == typeof(float))
                return float.Parse(numberInAString);
            else if (numberType == typeof(sbyte))
                return sbyte.Parse(numberInAString);
            else if (numberType == typeof(double))
                return double.Parse(numberInAString);
            else if (numberType == typeof(decimal))
                return decimal.Parse(numberInAString);

            return null;
        }
    }
}
