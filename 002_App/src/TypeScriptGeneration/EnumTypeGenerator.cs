using Abstractions;
using App.Documents;
using App.OpenApi;
using App.Reflection.Proxies;
using Codegen.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace TypeScriptGeneration
{
    /// <summary>
    /// Registers every extracted schema of kind Enum, keyed by the schema's full reference.
    /// </summary>
    internal class EnumTypeGenerator : ITypeRegistrar
    {
        public void RegisterType(
            SchemaDefinition definition,
            List<PathEntry> extractedTypes,
            IDictionary<string, IMetadataBag> registeredTypes,
            GeneratorOptions options = null)
        {
            if (definition == null)
                throw new ArgumentNullException(nameof(definition));
            if (extractedTypes == null)
                throw new ArgumentNullException(nameof(extractedTypes));
            if (registeredTypes == null)
                throw new ArgumentNullException(nameof(registeredTypes));

            foreach (var enumSchema in extractedTypes.Where(t => t.Info == SchemaKind.Enum).ToList())
            {
                this.EmitEnum(definition, enumSchema, registeredTypes, options);
            }
        }

        private void EmitEnum(
            SchemaDefinition schema,
            PathEntry definition,
            IDictionary<string, IMetadataBag> registeredTypes,
            GeneratorOptions options)
        {
            var typeName = this.NormalizeTypeName(definition.Name);
            // Explicit values are requested for String and Mixed locations.
            var useExplicitValues = definition.EnumKind == ModelKind.String || definition.EnumKind == ModelKind.Mixed;

            schema.CreateEnum(typeName, e => this.EmitEnumMembers(e, definition, useExplicitValues), out EmittedClass emitted);
            registeredTypes[definition.FullReference] = emitted;
        }

        private void EmitEnumMembers(IEnumSchema enumSchema, PathEntry definition, bool useExplicitValues)
        {
            if (useExplicitValues)
            {
                enumSchema.UseExplicitValues();
            }

            enumSchema.Configure(members => this.WriteMembers(members, enumSchema, definition));
        }

        private void WriteMembers(IIndexedBuilder members, IEnumSchema enumSchema, PathEntry definition)
        {
            if (definition.EnumValues == null)
                return;

            // Integer enums get positional names Value0, Value1, ...; values that do not parse as
            // int use the double truncated toward zero, else the index.
            if (definition.EnumKind == ModelKind.Integer)
            {
                for (int i = 0; i < definition.EnumValues.Count; i++)
                {
                    var rawValue = definition.EnumValues[i];
                    var memberName = this.FormatMemberName($"Value{i}");
                    if (int.TryParse(rawValue, out var intValue))
                    {
                        members.AddValue(memberName, intValue);
                    }
                    else if (double.TryParse(rawValue, out var doubleValue))
                    {
                        members.AddValue(memberName, (int)doubleValue);
                    }
                    else
                    {
                        members.AddValue(memberName, i);
                    }
                }
                return;
            }

            // Member names are made unique by appending a counter
            var usedNames = new HashSet<string>();
            for (int i = 0; i < definition.EnumValues.Count; i++)
            {
                var rawValue = definition.EnumValues[i];
                var baseName = this.FormatMemberName(rawValue);
                var memberName = baseName;
                var counter = 1;
                while (usedNames.Contains(memberName))
                {
                    memberName = $"{baseName}_{counter}";
                    counter++;
                }
                usedNames.Add(memberName);
                // Non-integer members take their index as value, and the raw value is mapped
                // separately so the original text is kept.
                members.AddValue(memberName, i);
                enumSchema.MapValue(memberName, rawValue);
            }
        }

        private string NormalizeTypeName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;

            if (name.Contains('(') || name.Contains(')'))
            {
                var openIndex = name.IndexOf('(');
                if (openIndex > 0)
                {
                    var baseName = name.Substring(0, openIndex);
                    var matches = Regex.Matches(name.Substring(openIndex + 1), @"(\w+)=");
                    if (matches.Count > 0)
                    {
                        var suffix = string.Join("", matches.Cast<Match>().Select(m => ConvertToPascalCase(m.Groups[1].Value)));
                        name = baseName + "By" + suffix;
                    }
                    else
                    {
                        name = baseName;
                    }
                }
                else
                {
                    name = name.Replace("(", "").Replace(")", "");
                }
            }

            if (name.Contains('.'))
            {
                return string.Concat(name.Split('.').Select(ConvertToPascalCase));
            }

            if (name.Contains('_'))
            {
                return ConvertToPascalCase(name);
            }

            name = Regex.Replace(name, "[^a-zA-Z0-9_]", "");

            if (name.Length > 0 && char.IsDigit(name[0]))
            {
                name = "Type" + name;
            }

            if (string.IsNullOrWhiteSpace(name))
            {
                name = "UnnamedType";
            }

            if (name.Length > 0 && char.IsLower(name[0]))
            {
                return char.ToUpper(name[0]) + name.Substring(1);
            }

            return name;
        }

        /// <summary>
        /// Empty input gives "Empty"; surrounding quotes are trimmed, other symbols become
        /// underscores, and a name that starts with a digit after PascalCase gets a "_", so
        /// "1st" ends up "_1st".
        /// </summary>
        private string FormatMemberName(string value)
        {
            if (string.IsNullOrEmpty(value))
                return "Empty";

            value = value.Trim('"', '\'');
            var cleaned = Regex.Replace(value, "[^a-zA-Z0-9_]", "_");
            // A value made only of quote characters is empty after trimming.
            if (cleaned.Length == 0)
                return "Empty";
            cleaned = ConvertToPascalCase(cleaned);
            if (char.IsDigit(cleaned[0]))
            {
                cleaned = "_" + cleaned;
            }
            return cleaned;
        }

        /// <summary>
        /// Differs from the alias version: only all-capital parts are lower-cased after the first
        /// letter, so "userId" keeps its inner capital while "ID" becomes "Id".
        /// </summary>
        private string ConvertToPascalCase(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            var parts = value.Split(new[] { '_', '-' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                parts = new[] { value };
            }

            for (int i = 0; i < parts.Length; i++)
            {
                if (parts[i].Length > 0)
                {
                    // Parts written entirely in capitals keep only their first letter upper case
                    if (parts[i].All(c => !char.IsLetter(c) || char.IsUpper(c)) && parts[i].Length > 1)
                    {
                        parts[i] = char.ToUpperInvariant(parts[i][0]) + parts[i].Substring(1).ToLowerInvariant();
                    }
                    else
                    {
                        parts[i] = char.ToUpperInvariant(parts[i][0]) + parts[i].Substring(1);
                    }
                }
            }
            return string.Join("", parts);
        }
    }
}
