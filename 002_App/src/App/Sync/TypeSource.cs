/*
 * Yields the model types to generate, chosen by the configured host kind. Assembly-based hosts
 * take every exported type of the configured assemblies, and the model-types host takes the
 * required types; both pass through Analyze. The document host reads visible models from the
 * existing handlers, and any other host yields an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using App.Contracts;
using App.OpenApi;
using App.Reflection.Proxies;

namespace App.Sync
{
    class TypeSource : ITypeSource
    {
        readonly IEngineOptions options;

        public TypeSource(IEngineOptions options)
        {
            this.options = options;
        }

        public IEnumerable<Type> GetTypes()
        {
            switch (options.Host)
            {
                case SourceKind.Assemblies:
                    var modelTypes = options.Assemblies.SelectMany(o => o.ExportedTypes).ToList();

                    return Analyze(modelTypes);

                case SourceKind.Document:
                    return options.Handlers.SelectMany(o => o.Models)
                                           .Where(o => !o.IsHidden)
                                           .Select(o => o.TypeReference);

                case SourceKind.ModelTypes:

                    var customTypes = options.RequiredTypes ?? new List<Type>();

                    return Analyze(customTypes);

                case SourceKind.AssemblyFile:

                    var assemblyTypes = options.Assemblies.SelectMany(o => o.ExportedTypes).ToList();

                    return Analyze(assemblyTypes);
            }

            return new List<WrappedType>();
        }

        IEnumerable<Type> Analyze(List<Type> customTypes)
        {
            if (!customTypes.Any())
            {
                return new List<Type>();
            }

            // Registers a default context when none exists, changing options.Handlers; empty input
            // returned earlier and leaves it untouched.
            if (!options.Handlers.Any())
            {
                var document = ContextFactory.CreateDefaultContext();

                options.Handlers.Add(document);
            }

            var currentDocument = options.Handlers.First();

            currentDocument.AddTypes(customTypes.ToArray());

            // Returns every visible model of the first handler, including ones it held before this
            // call, not only the types just added.
            return currentDocument.Models.Where(o => !o.IsHidden)
                                         .Select(o => o.TypeReference);
        }
    }
}
