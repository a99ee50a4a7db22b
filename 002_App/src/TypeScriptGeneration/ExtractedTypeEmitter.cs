/*
 * Emits model schemas as interfaces after first detecting wrapper groups among them.
 * EmitExtractedTypes indexes the models by FullReference, stores the groups that
 * ParameterGroupFinder finds in the shared ComponentsModel, runs EmitType on each model, and
 * registers the schemas on the definition once all are emitted. EmitType sends a group's parent to
 * the group interface writer, records group members without emitting them, and writes every other
 * model through EmitInterface.
 */
using System;
using System.Linq;
using Abstractions;
using App.Documents;
using App.OpenApi;
using App.Reflection.Proxies;
using INameFormatter = Abstractions.INameFormatter;
using Codegen.Core;

namespace TypeScriptGeneration
{
    internal class ExtractedTypeEmitter : IModelCollector
    {
        private readonly INameFormatter _formatter;
        private readonly ComponentsModel _context;
        private readonly GeneratorOptions _options;
        private readonly ParameterGroupFinder _groupFinder;
        private readonly IFileWriter _fileWriter;
        private readonly ISchemaRegistrar _schemaRegistrar;
        private readonly IModelFileWriter _groupInterfaceEmitter;

        public ExtractedTypeEmitter(
            INameFormatter formatter,
            ComponentsModel context,
            GeneratorOptions options,
            ParameterGroupFinder groupFinder,
            IFileWriter fileWriter,
            ISchemaRegistrar schemaRegistrar,
            IModelFileWriter groupInterfaceEmitter)
        {
            _formatter = formatter;
            _context = context;
            _options = options;
            _groupFinder = groupFinder;
            _fileWriter = fileWriter;
            _schemaRegistrar = schemaRegistrar;
            _groupInterfaceEmitter = groupInterfaceEmitter;
        }

        public void EmitExtractedTypes(SchemaDefinition definition, System.Collections.Generic.List<PathEntry> extractedTypes)
        {
            if (definition == null)
            {
                throw new System.ArgumentNullException(nameof(definition));
            }

            if (extractedTypes == null)
            {
                throw new System.ArgumentNullException(nameof(extractedTypes));
            }

            // Create a lookup dictionary for referenced schemas using model names
            System.Collections.Generic.Dictionary<string, PathEntry> referencedSchemas =
                extractedTypes.Where(t => t.Info == SchemaKind.Model).ToDictionary(t => t.FullReference, t => t);

            // Groups must be in ParameterGroups before the loop, because EmitType decides how to
            // treat each model by searching that list.
            _context.ParameterGroups.AddRange(_groupFinder.FindGroups(referencedSchemas));
            // Second pass: generate interfaces for exportable types
            foreach (PathEntry type in extractedTypes
                         .Where(t => t.Info == SchemaKind.Model).ToList())
            {
                EmitType(definition, type, _options);
            }

            _schemaRegistrar.RegisterSchemas(definition);
        }

        private void
            EmitType(SchemaDefinition definition, PathEntry type, GeneratorOptions options)
        {
            // Check if already generated
            if (_context.GeneratedTypes.ContainsKey(type.FullReference))
            {
                return;
            }

            // FindGroup matches by Name, not by FullReference, and returns the first group whose
            // parent or any member has that name.
            ParameterGroupFinder.ParameterGroup group =
                _groupFinder.FindGroup(type, _context.ParameterGroups);
            if (group != null && type.Name == group.TypeName)
            {
                // This is a response structure, generate the base TypeScript interface first
                _groupInterfaceEmitter.EmitGroupInterface(definition, type, group,
                    options);

                return;
            }

            // A group that reaches this check was matched through a member; the member only goes
            // into SourceTypes, with no interface and no GeneratedTypes entry, so a later call for
            // the same schema takes this path again.
            if (group != null && group.Members.Any(x => x.SchemaName == type.Name))
            {
                _context.SourceTypes[type.FullReference] = type;
                return;
            }

            // Generate regular interface
            EmitInterface(definition, type, options);
        }

        private void EmitInterface(SchemaDefinition definition, PathEntry type,
                   GeneratorOptions options)
        {
            string name = _formatter.FormatTagName(type.Name);
            ExtractionSelector property = null;
            // The selector handed to the callback is stored in Selections and is also kept in the
            // captured local, which is set on the extracted value after the type is created.
            _fileWriter.GenerateNamedType(definition,
                name,
                options,
                delegate(ExtractionSelector selector)
                {
                    property = selector;
                    _context.Selections[type.FullReference] = selector;
                }, out EmittedMethod generatedInterface);
            // Recording in GeneratedTypes makes any later EmitType call for this FullReference
            // return at once.
            _context.GeneratedTypes[type.FullReference] = generatedInterface;
            _context.SourceTypes[type.FullReference] = type;
            ExtractedValue extractedValue = _context.GetExtractedValue(type);
            extractedValue.SetBinding(generatedInterface);
            extractedValue.SetSelection(property);
        }
    }
}
