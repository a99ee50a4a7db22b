/*
 * Writes each enum-kind schema into the models directory of a SchemaDefinition and records the
 * result in the shared ComponentsModel under the schema's FullReference. WriteEnumMembers and
 * WriteValues choose how values are written from the enum kind, and SanitizeMemberName turns raw
 * values into member identifiers. Integer enums get positional names with numeric values, while
 * string and unknown enums get de-duplicated names built from their raw values, each mapped back
 * to its raw string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Abstractions;
using App.Documents;
using App.OpenApi;
using App.Reflection.Proxies;
using INameFormatter = Abstractions.INameFormatter;
using Codegen.Core;

namespace TypeScriptGeneration
{
    /// <summary>
    /// Angular-specific enum generator that adapts TypeScript enum generation
    /// with Angular-specific adjustments for enum member naming
    /// </summary>
    internal class AngularEmitter : IAngularServiceWriter
    {
        private readonly INameFormatter _formatter;
        private readonly ComponentsModel _context;

        public AngularEmitter(INameFormatter formatter, ComponentsModel context)
        {
            _formatter = formatter;
            _context = context;
        }

        public void EmitSchemas(SchemaDefinition definition, System.Collections.Generic.List<PathEntry> extractedTypes, GeneratorOptions? angularOptions = null)
        {
            if (definition == null)
            {
                throw new System.ArgumentNullException(nameof(definition));
            }

            if (extractedTypes == null)
            {
                throw new System.ArgumentNullException(nameof(extractedTypes));
            }

            foreach (PathEntry type in extractedTypes.Where(t => t.Info == SchemaKind.Enum).ToList())
            {
                EmitEnum(definition, type, angularOptions);
            }
        }

        private void EmitEnum(SchemaDefinition definition, PathEntry type, GeneratorOptions? angularOptions)
        {
            string className = _formatter.FormatTagName(type.Name);
            // String and unknown-typed enums are written with string values; integer enums are not.
            bool useStringValues = type.EnumKind == ModelKind.String || type.EnumKind == ModelKind.Unknown;

            // Enums are written beside the other models.
            EmittedClass enumClass = null;
            // enumClass is written through the out argument inside the directory callback and read
            // after AddDirectory returns; the member callback fills values through
            // WriteEnumMembers.
            definition.AddDirectory(ConfigKeys.ModelsFolder, models => models.CreateEnum(
                className,
                delegate(IEnumSchema enumSchema)
                {
                    WriteEnumMembers(enumSchema, type, useStringValues);
                },
                out enumClass));

            // Registering under FullReference puts the enum in the same GeneratedTypes map that
            // ExtractedTypeEmitter checks, and binds the schema's extracted value to the created
            // enum.
            _context.GeneratedTypes[type.FullReference] = enumClass;
            _context.GetExtractedValue(type).SetBinding(enumClass);
        }

        private void WriteEnumMembers(IEnumSchema enumSchema, PathEntry type, bool useStringValues)
        {
            if (useStringValues)
            {
                // Explicit values are switched on before Configure runs, so string and unknown
                // enums carry the raw-string mapping that MapValue adds in WriteNamedValues.
                enumSchema.UseExplicitValues();
            }

            enumSchema.Configure(delegate(IIndexedBuilder values)
            {
                WriteValues(values, enumSchema, type);
            });
        }

        private void WriteValues(IIndexedBuilder values, IEnumSchema enumSchema, PathEntry type)
        {
            // Null enum values give an enum with no members.
            if (type.EnumValues == null)
            {
                return;
            }

            if (type.EnumKind == ModelKind.String)
            {
                WriteNamedValues(values, enumSchema, type);
                return;
            }

            if (type.EnumKind == ModelKind.Integer)
            {
                // Each integer member is named from its position, not its value: raw "3.7" fails
                // int.TryParse, parses as a double with invariant culture and is stored as 3 after
                // truncation, while a non-numeric raw value such as "abc" at index 2 falls back to
                // the value 2.
                for (int index = 0; index < type.EnumValues.Count; index++)
                {
                    string rawValue = type.EnumValues[index];
                    string memberName = SanitizeMemberName(string.Format("Value{0}", index));
                    if (int.TryParse(rawValue, out int number))
                    {
                        values.AddValue(memberName, number);
                    }
                    else if (double.TryParse(rawValue, NumberStyles.Float, CultureInfo.InvariantCulture, out double real))
                    {
                        values.AddValue(memberName, (int)real);
                    }
                    else
                    {
                        values.AddValue(memberName, index);
                    }
                }

                return;
            }

            // Unknown-kind enums, and any kind other than String and Integer, take the same
            // named-value path as string enums.
            WriteNamedValues(values, enumSchema, type);
        }

        private void WriteNamedValues(IIndexedBuilder values, IEnumSchema enumSchema, PathEntry type)
        {
            HashSet<string> usedNames = new HashSet<string>();
            for (int index = 0; index < type.EnumValues.Count; index++)
            {
                string rawValue = type.EnumValues[index];
                string baseName = SanitizeMemberName(rawValue);
                string memberName = baseName;
                int suffix = 1;
                // Collisions get a numeric suffix after the formatted base name: raw values "a-b"
                // and "a b" both sanitize to the same base, so the second becomes base_1 and a
                // third would become base_2.
                while (usedNames.Contains(memberName))
                {
                    memberName = string.Format("{0}_{1}", baseName, suffix);
                    suffix++;
                }

                usedNames.Add(memberName);
                // The underlying value is the position in the list, and MapValue ties the final
                // member name to the raw string.
                values.AddValue(memberName, index);
                enumSchema.MapValue(memberName, rawValue);
            }
        }

        private string SanitizeMemberName(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return "Empty";
            }

            // Surrounding quotes are stripped first, so a quoted raw value such as "\">=\"" still
            // matches the operator table.
            value = value.Trim('"', '\'');

            Dictionary<string, string> operatorNames = new Dictionary<string, string>
            {
                { ">", "GreaterThan" },
                { "<", "LessThan" },
                { ">=", "GreaterThanOrEqual" },
                { "<=", "LessThanOrEqual" },
                { "==", "Equals" },
                { "!=", "NotEquals" },
                { "&&", "And" },
                { "||", "Or" },
                { "!", "Not" },
                { "+", "Plus" },
                { "-", "Minus" },
                { "*", "Multiply" },
                { "/", "Divide" },
                { "%", "Modulo" },
                { "&", "BitwiseAnd" },
                { "|", "BitwiseOr" },
                { "^", "BitwiseXor" },
                { "~", "BitwiseNot" },
                { "<<", "LeftShift" },
                { ">>", "RightShift" }
            };

            // Operator names are returned as they are, without going through the formatter, and
            // take priority over the character replacement below.
            if (operatorNames.ContainsKey(value))
            {
                return operatorNames[value];
            }

            // Every character outside ASCII letters, digits and underscore becomes an underscore;
            // a value made only of such characters, such as "$$", becomes all underscores and so
            // returns the fixed name Value.
            string sanitized = Regex.Replace(value, "[^a-zA-Z0-9_]", "_");
            if (string.IsNullOrWhiteSpace(sanitized) || sanitized.All(c => c == '_'))
            {
                return "Value";
            }

            // A leading digit gets an underscore prefix, so "1st" becomes "_1st" before the
            // formatter sees it.
            if (char.IsDigit(sanitized[0]))
            {
                sanitized = "_" + sanitized;
            }

            return _formatter.FormatSchemaName(sanitized);
        }
    }
}
