/*
 * Turns extracted schemas of kind AliasType into TypeScript "export type" declarations, all
 * collected in one "alias-types" file. BuildType checks its arguments and creates that file only
 * when at least one alias schema exists. It then hands the file's declaration set and resolver
 * source to EmitAliasTypeDefinition for each alias schema. The caller's aliasTypes and
 * aliasTypeReferences dictionaries are filled as a side effect, so later steps can resolve an
 * alias by schema reference or by type name. NormalizeTypeName and ConvertToPascalCase clean raw
 * schema names into PascalCase identifiers.
 */
using Abstractions;
using App.Documents;
using App.Reflection.Proxies;
using Codegen.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace TypeScriptGeneration
{
    internal class AliasTypeBuilder : ITypeBuilder
    {
        /// <summary>
        /// Returns null when no AliasType schema is present, because no file is created. Otherwise
        /// it returns the resolver source of the alias-types file, which is also stored with each
        /// alias recorded in this call.
        /// </summary>
        public IResolverSource BuildType(
            SchemaDefinition definition,
            List<PathEntry> extractedTypes,
            IDictionary<string, IMetadataBag> registeredTypes,
            IDictionary<string, (string, IResolverSource)> aliasTypes,
            IDictionary<string, IMetadataBag> aliasTypeReferences,
            GeneratorOptions options = null)
        {
            if (definition == null)
                throw new ArgumentNullException(nameof(definition));
            if (extractedTypes == null)
                throw new ArgumentNullException(nameof(extractedTypes));
            if (registeredTypes == null)
                throw new ArgumentNullException(nameof(registeredTypes));
            if (aliasTypes == null)
                throw new ArgumentNullException(nameof(aliasTypes));
            if (aliasTypeReferences == null)
                throw new ArgumentNullException(nameof(aliasTypeReferences));
            var aliasSchemas = extractedTypes.Where(i => i.Info == SchemaKind.AliasType).ToList();
            IResolverSource nm = null;
            DeclarationSet nsTypes = null;
            if (aliasSchemas.Any())
            {
                // nsTypes is assigned inside the callback and nm through the out parameter. The
                // loop passes both to every alias, so all aliases share one file.
                definition.AddFile("alias-types", g => nsTypes = g, out nm);
                foreach (var aliasObj in aliasSchemas)
                {
                    this.EmitAliasTypeDefinition(
                        nsTypes,
                        aliasObj,
                        nm,
                        registeredTypes,
                        aliasTypes,
                        aliasTypeReferences);
                }
            }

            return nm;
        }
        /// <summary>
        /// Records each emitted alias under its schema's full reference in aliasTypes, and under its
        /// type name in aliasTypeReferences.
        /// </summary>
        private void EmitAliasTypeDefinition(
            DeclarationSet ns,
            PathEntry definition,
            IResolverSource nsTypes,
            IDictionary<string, IMetadataBag> registeredTypes,
            IDictionary<string, (string, IResolverSource)> aliasTypes,
            IDictionary<string, IMetadataBag> aliasTypeReferences)
        {
            // A full reference already mapped is skipped, so the same schema is never emitted twice.
            if (aliasTypes.ContainsKey(definition.FullReference))
                return;

            // For example "Pet(id=1)" normalizes to "PetById".
            var typeName = this.NormalizeTypeName(definition.Name);

            // A different schema whose normalized name was already emitted is only pointed at that
            // name. Nothing is written and aliasTypeReferences is left unchanged, so "Pet(id=1)"
            // and "Pet(id=2)" yield a single "PetById" declaration.
            if (aliasTypes.Any(kvp => kvp.Value.Item1 == typeName))
            {
                aliasTypes[definition.FullReference] = (typeName, nsTypes);
                return;
            }

            ns.Configure(writer =>
            {
                // Without AliasInfo or an aliased name nothing is written, but the schema is still
                // recorded in both maps below.
                if (definition.AliasInfo != null && !string.IsNullOrEmpty(definition.AliasInfo.AliasedTypeName))
                {
                    var referenceName = definition.AliasInfo.AliasedTypeName;
                    if (referenceName.StartsWith("#/"))
                    {
                        if (registeredTypes.ContainsKey(referenceName))
                        {
                            // The "$ref" placeholder in the definition text is bound to the
                            // registered type's metadata through AddReference, instead of spelling
                            // out the name.
                            var referencedType = registeredTypes[referenceName];
                            // A schema that directly refers to another type uses that type as it is
                            writer.AddDefinition($"export type {typeName} = $ref;", e =>
                            {
                                e.AddReference("$ref", referencedType);
                            });
                            return;
                        }

                        // An unregistered reference falls back to a name built from its last
                        // segment, so "#/components/schemas/pet_type" gives "PetType" and
                        // "#/definitions/foo" gives "Foo".
                        var refName = referenceName.StartsWith("#/components/schemas/")
                            ? this.ConvertToPascalCase(referenceName.Substring("#/components/schemas/".Length))
                            : this.ConvertToPascalCase(referenceName.Split('/').Last());

                        // A plain alias of the normalized referenceName
                        var aliasDefinition = $"export type {typeName} = {refName};";
                        writer.AddTypeList(aliasDefinition);
                        return;
                    }

                    // A mapped alias of a basic type
                    var mappedType = this.MapSchemaToTypeScript(definition.AliasInfo);
                    var mappedDefinition = $"export type {typeName} = {mappedType};";
                    writer.AddTypeList(mappedDefinition);
                }
            });

            // Both maps are written after Configure is called. aliasTypeReferences gets a
            // TypeReference carrying the normalized name and the shared file's resolver source.
            aliasTypes[definition.FullReference] = (typeName, nsTypes);
            aliasTypeReferences[typeName] = new TypeReference(typeName, nsTypes);
        }
        /// <summary>
        /// Matches the aliased name case-insensitively against TypeScript built-ins, so "Integer"
        /// becomes "number". A nullable schema then gives "number | null". Names outside the list
        /// keep their original casing.
        /// </summary>
        private string MapSchemaToTypeScript(ValidationRules schema)
        {
            string tsType;

            switch (schema.AliasedTypeName?.ToLowerInvariant())
            {
                case "string":
                    tsType = "string";
                    break;
                case "number":
                    tsType = "number";
                    break;
                case "integer":
                    tsType = "number";
                    break;
                case "boolean":
                    tsType = "boolean";
                    break;
                case "any":
                    tsType = "any";
                    break;
                case "unknown":
                    tsType = "unknown";
                    break;
                case "object":
                    tsType = "object";
                    break;
                case "void":
                    tsType = "void";
                    break;
                case "never":
                    tsType = "never";
                    break;
                default:
                    tsType = schema.AliasedTypeName; // An unknown type keeps its original name
                    break;
            }

            // Handle nullable
            if (schema.IsNullable)
            {
                tsType += " | null";
            }

            return tsType;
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
                    // Collects each key written as "key=" after the opening parenthesis, so
                    // "Pet(status=sold,kind=x)" becomes "PetByStatusKind". With no keys, "Pet(x)"
                    // drops to "Pet".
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
                    // A name that starts with a parenthesis keeps its inner text: "(pet)" becomes
                    // "pet", which is capitalised to "Pet" at the end.
                    name = name.Replace("(", "").Replace(")", "");
                }
            }

            // Dotted names return at once with each segment PascalCased, so "my.pet_type" becomes
            // "MyPetType".
            if (name.Contains('.'))
            {
                return string.Concat(name.Split('.').Select(ConvertToPascalCase));
            }

            if (name.Contains('_'))
            {
                // Here every part is lowercased after its first letter, so "pet_ID" becomes
                // "PetId".
                return ConvertToPascalCase(name);
            }

            // Remaining names lose every character outside ASCII letters, digits and underscore,
            // so "Pet Store!" becomes "PetStore".
            name = Regex.Replace(name, "[^a-zA-Z0-9_]", "");

            if (name.Length > 0 && char.IsDigit(name[0]))
            {
                // A leading digit gets a prefix: "123" becomes "Type123".
                name = "Type" + name;
            }

            if (string.IsNullOrWhiteSpace(name))
            {
                // A name made only of removed symbols, such as "$%", ends empty and becomes
                // "UnnamedType".
                name = "UnnamedType";
            }

            if (name.Length > 0 && char.IsLower(name[0]))
            {
                return char.ToUpper(name[0]) + name.Substring(1);
            }

            return name;
        }

        /// <summary>
        /// Splits on underscores and hyphens and lowercases everything but the first letter of each
        /// part, so "PET-ID" and "pet_id" both become "PetId". A value made only of separators,
        /// such as "__", yields no parts and comes back unchanged.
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
                    parts[i] = char.ToUpperInvariant(parts[i][0]) + parts[i].Substring(1).ToLowerInvariant();
                }
            }
            return string.Join("", parts);
        }
    }
}
