/*
 * Finds or builds the TypeMetadata for a type and registers it. Aliases whose TypeFilter is null
 * or accepts the type are applied through the type visitor. A WrappedType returns its own node
 * after configuration and registration. Other types are matched against the models gathered from
 * all handlers at construction, by class type or its Inner. When aliases apply but no model
 * matches, a new TypeMetadata around a fresh WrappedType is created. With neither, the result is
 * null and nothing is registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Contracts;
using App.Reflection.Proxies;

namespace App.Sync
{
    internal class TypeDefinitionResolver : ITypeInfoProvider
    {
        private readonly IEngineOptions options;
        private readonly List<TypeMetadata> definitions;
        private readonly ITypeVisitor typeVisitor;
        private readonly ITypeRegistrar typeRegistrar;

        public TypeDefinitionResolver(IEngineOptions options, ITypeVisitor typeVisitor, ITypeRegistrar typeRegistrar)
        {
            this.options = options;
            this.typeVisitor = typeVisitor;
            this.typeRegistrar = typeRegistrar;
            definitions = options.Handlers.SelectMany(w => w.Models).ToList();
        }

        public TypeMetadata ResolveDefinition(Type type)
        {
            var scanOptions = options.Aliases
                .Where(w => w.TypeFilter() == null || w.TypeFilter()(type))
                .ToList();

            if (type is WrappedType wrappedType)
            {
                var node = wrappedType.Node;
                typeVisitor.ApplyConfigurations(type, node, scanOptions);
                typeRegistrar.Register(type, node);
                return node;
            }

            var definition = definitions.FirstOrDefault(w =>
                w.ClassType == type || (w.ClassType != null && w.ClassType.Inner == type));

            if (scanOptions.Any())
            {
                if (definition == null)
                {
                    var newWrappedType = new WrappedType(type);
                    definition = new TypeMetadata(definitions, newWrappedType);
                }
                typeVisitor.ApplyConfigurations(type, definition, scanOptions);
            }

            if (definition != null)
            {
                typeRegistrar.Register(type, definition);
            }
            return definition;
        }
    }
}
