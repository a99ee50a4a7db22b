/*
 * Writes TypeScript type aliases for schemas of kind Alias into a single generated file named
 * "alias-types", which is added only when at least one alias exists. Each alias is recorded in the
 * shared ComponentsModel, in AliasDefinitions by FullReference and in NamedTypes and AliasNames by
 * name, and it is enqueued there with its name and source file. The declaration text comes from a
 * callback handed to declarations.Configure: a "#/" reference is bound through a $ref placeholder
 * to registered schema metadata, and any other aliased name is mapped to a TypeScript type and
 * written inline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Abstractions;
using App.Documents;
using App.Reflection.Proxies;
using INameFormatter = Abstractions.INameFormatter;
using Codegen.Angular;
using Codegen.Core;

namespace TypeScriptGeneration
{
    internal class AliasTypeGenerator : IServiceMethodBuilder
    {
        private ComponentsModel _registrationData;
        private INameFormatter _namingHelper;

        public AliasTypeGenerator(GeneratorOptions options, ComponentsModel registrationData, INameFormatter namingHelper)
        {
            _registrationData = registrationData;
            _namingHelper = namingHelper;
        }

        /// <summary>
        /// Returns null when none of the extracted schemas is an alias, because the file is only
        /// added in that case.
        /// </summary>
        public IResolverSource GenerateAliasTypes(SchemaDefinition definition, List<PathEntry> extractedTypes)
        {
            if (definition == null)
                throw new ArgumentNullException(nameof(definition));
            if (extractedTypes == null)
                throw new ArgumentNullException(nameof(extractedTypes));

            var aliasTypes = extractedTypes.Where(schema => schema.Info == SchemaKind.Alias).ToList();

            DeclarationSet declarations = null;

            IResolverSource aliasFile = null;

            if (aliasTypes.Any())
            {
                // The lambda stores the DeclarationSet it receives in the local that the loop
                // below passes to each alias.
                definition.AddFile("alias-types", fileDeclarations => { declarations = fileDeclarations; }, out aliasFile);

                foreach (var aliasType in aliasTypes)
                {
                    GenerateAliasType(declarations, aliasType, aliasFile);
                }
            }

            return aliasFile;
        }

        /// <summary>
        /// Registers one alias; each schema FullReference is handled at most once.
        /// </summary>
        private void GenerateAliasType(DeclarationSet declarations, PathEntry schema, IResolverSource source)
        {
            // Already registered under this FullReference, so nothing is written a second time.
            if (_registrationData.AliasDefinitions.ContainsKey(schema.FullReference))
            {
                return;
            }

            // The type name is derived from schema.Name, so distinct schemas can format to the
            // same name.
            var typeName = _namingHelper.FormatTagName(schema.Name);

            // A schema whose formatted name is already taken reuses that alias: its FullReference
            // is mapped to the existing name and it is enqueued, but no second declaration is
            // written.
            if (_registrationData.AliasDefinitions.Any(kvp => kvp.Value.Item1 == typeName))
            {
                _registrationData.AliasDefinitions[schema.FullReference] = (typeName, source);

                var pendingValue = _registrationData.Enqueue(schema);

                pendingValue.SetName(typeName);

                pendingValue.SetArgument(source);
                
                return;
            }

            declarations.Configure(writer => 
            {
                // Without an aliased type name nothing is written, but the registrations after
                // this Configure call still run.
                if (schema.AliasInfo == null || string.IsNullOrEmpty(schema.AliasInfo.AliasedTypeName))
                {
                    return;
                }

                string reference = schema.AliasInfo.AliasedTypeName;

                // A "#/" reference is written as "export type Name = $ref;" with $ref bound to
                // stored metadata, but only when SchemaReferences already holds that reference.
                if (reference.StartsWith("#/"))
                {
                    if (_registrationData.SchemaReferences.ContainsKey(reference))
                    {
                        IMetadataBag referenced = _registrationData.SchemaReferences[reference];
                        string declaration = "export type " + typeName + " = $ref;";
                        writer.AddDefinition(declaration, expression => expression.Bind("$ref", referenced));
                        _registrationData.AliasNames.Add(typeName);
                        return;
                    }

                    // The reference is not registered yet, so the alias is only recorded and
                    // enqueued here, without declaration text.
                    _registrationData.AliasDefinitions[schema.FullReference] = (typeName, source);

                    var pendingIdentifier = _registrationData.Enqueue(schema);

                    pendingIdentifier.SetName(typeName);

                    pendingIdentifier.SetArgument(source);

                    return;
                }

                // For example, AliasedTypeName "integer" with IsNullable set becomes "export type
                // Name = number | null;".
                string aliasedType = ToTypeScriptType(schema.AliasInfo);
                writer.AddTypeList("export type " + typeName + " = " + aliasedType + ";");
                _registrationData.AliasNames.Add(typeName);
            });

            // These registrations run after Configure whatever the callback wrote, and the same
            // metadata object goes into NamedTypes and onto the enqueued value.
            _registrationData.AliasDefinitions[schema.FullReference] = (typeName, source);

            var metadata = new TypeReferenceMetadata(typeName, source);

            _registrationData.NamedTypes[typeName] = metadata;

            var extractedValue = _registrationData.Enqueue(schema);

            extractedValue.SetBinding(metadata);

            extractedValue.SetName(typeName);

            extractedValue.SetArgument(source);
        }

        /// <summary>
        /// Known names are matched case-insensitively and returned in lower case, with "integer"
        /// becoming "number"; any other name is passed through in its original casing, so "MyType"
        /// stays "MyType".
        /// </summary>
        private string ToTypeScriptType(ValidationRules rules)
        {
            var typeString = rules.AliasedTypeName?.ToLowerInvariant() switch
            {
                "string" => "string",
                "number" => "number", 
                "integer" => "number",
                "boolean" => "boolean",
                "any" => "any",
                "unknown" => "unknown",
                "object" => "object",
                "void" => "void",
                "never" => "never",
                _ => rules.AliasedTypeName
            };

            // A set IsNullable flag makes the type nullable, for example "string" becomes "string |
            // null".
            if (rules.IsNullable)
            {
                typeString += " | null";
            }

            return typeString;
        }
    }
}
