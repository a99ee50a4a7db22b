/*
 * Derives type metadata for the members of each parameter group from the group's base schema
 * definition and stores it under each member's full reference. Members whose data type already has
 * metadata are resolved at once. Members with a primitive data type are queued, and after every
 * group is walked each gets a newly generated named type whose metadata, selector and schema are
 * keyed by the schema's full reference. Members with any other data type lacking metadata are
 * skipped.
 */
using System.Collections.Generic;
using System.Linq;
using Abstractions;
using App.Documents;
using App.Reflection.Proxies;
using INameFormatter = Abstractions.INameFormatter;
using Codegen.Core;

namespace TypeScriptGeneration
{
    /// <summary>
    /// Registers subtype schemas under the definitions of their base types.
    /// </summary>
    internal class SchemaRegistrar : ISchemaRegistrar
    {
        private ComponentsModel _components;
        private IFileWriter _fileWriter;
        private GeneratorOptions _options;
        private INameFormatter _nameFormatter;

        public SchemaRegistrar(
            ComponentsModel components,
            IFileWriter fileWriter,
            GeneratorOptions options,
            INameFormatter nameFormatter)
        {
            _components = components;
            _fileWriter = fileWriter;
            _options = options;
            _nameFormatter = nameFormatter;
        }

        public void RegisterSchemas(SchemaDefinition definition)
        {
            var pending = new List<(PathEntry Schema, ParameterGroupFinder.ParameterGroup Group)>();

            foreach (var group in _components.ParameterGroups)
            {
                // A group whose type name has no definition under the components schema path is
                // skipped whole, members included.
                if (!_components.SchemaDefinitions.TryGetValue("#/components/schemas/" + group.TypeName, out var baseDefinition))
                {
                    continue;
                }

                foreach (var member in group.Members)
                {
                    if (string.IsNullOrEmpty(member.DataTypeName))
                    {
                        continue;
                    }

                    IMetadataBag baseType;
                    if (_components.TypeMetadata.TryGetValue(member.DataTypeName, out var metadata))
                    {
                        baseType = metadata;
                    }
                    else
                    {
                        if (!Abstractions.SchemaTypeMapper.IsPrimitiveTypeName(member.DataTypeName))
                        {
                            continue;
                        }

                        // Deferred, so primitive types are generated only after the known members
                        // of every group are resolved.
                        pending.Add((member.Schema, group));
                        continue;
                    }

                    // Reached only when metadata was found, so baseType is set here; that single
                    // base type is applied to the group's base definition.
                    definition.ResolveDefinition(baseDefinition, new[] { baseType }, out var resolved);
                    // The resolved type is stored under the subtype's full reference so later lookups
                    // by that key find it.
                    _components.TypeMetadata[member.Schema.FullReference] = resolved;
                }
            }

            if (pending.Any())
            {
                var options = _options;
                foreach (var (schema, group) in pending)
                {
                    RegisterPrimitiveSchema(definition, schema, group, options);
                }
            }
        }

        private void RegisterPrimitiveSchema(
            SchemaDefinition definition,
            PathEntry schema,
            ParameterGroupFinder.ParameterGroup group,
            GeneratorOptions options)
        {
            // The generated type is named from the schema's Name passed through the tag-name
            // formatter, not from the group's type name.
            var typeName = _nameFormatter.FormatTagName(schema.Name);

            // The selector callback stores the selector under the schema's full reference, alongside
            // the metadata and schema written below.
            _fileWriter.GenerateNamedType(
                definition,
                typeName,
                options,
                selector => _components.Selectors[schema.FullReference] = selector,
                out var generatedInterface);

            // These writes replace any entries already stored under the same full reference.
            _components.TypeMetadata[schema.FullReference] = generatedInterface;
            _components.SchemasByName[schema.FullReference] = schema;
        }
    }
}
