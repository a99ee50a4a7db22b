/*
 * Produces every type descriptor to generate, one per collected type. In LoadOrder.Modules mode it
 * repeatedly asks the graph builder for dependencies not yet covered, adding them until none
 * remain, then recreates all descriptors. Descriptors for items from the member list provider are
 * appended last and take no part in the dependency search.
 */
using System;
using System.Linq;
using App.Contracts;
using App.Reflection.Proxies;

namespace App.Sync
{
    internal class TypeDescriptorSource : IMemberSource
    {
        private readonly IFlushable _flushable;
        private readonly IEngineOptions _options;
        private readonly ITypeGraphBuilder _graphBuilder;
        private readonly ITypeListProvider _typeListProvider;
        private readonly ITypeMemberResolver _typeMemberResolver;
        private readonly IMemberResolver _memberResolver;
        private readonly IMemberListProvider _memberListProvider;

        public TypeDescriptorSource(
            IFlushable flushable,
            IEngineOptions options,
            ITypeGraphBuilder graphBuilder,
            ITypeListProvider typeListProvider,
            ITypeMemberResolver typeMemberResolver,
            IMemberResolver memberResolver,
            IMemberListProvider memberListProvider)
        {
            _flushable = flushable;
            _options = options;
            _graphBuilder = graphBuilder;
            _typeListProvider = typeListProvider;
            _typeMemberResolver = typeMemberResolver;
            _memberResolver = memberResolver;
            _memberListProvider = memberListProvider;
        }

        public System.Collections.Generic.IEnumerable<TypeDescriptor> GetTypeDescriptors()
        {
            _flushable.ClearCache();

            var genericArgTypes = _typeListProvider.Collect();

            var impRes = genericArgTypes.Select(_typeMemberResolver.CreateGeneratedFile).ToList();

            if (_options.Writer == LoadOrder.Modules)
            {
                // Copy of the collected types that grows with each discovered dependency and acts
                // as the known-type filter for the next graph build.
                var addImportsRecursively = genericArgTypes.ToList();
                var recursiveImports = new System.Collections.Generic.List<Type>();

                AddImportedTypesRecursively(impRes, addImportsRecursively, recursiveImports);

                if (recursiveImports.Any())
                {
                    // When dependencies were found, the cache is cleared again and descriptors are
                    // recreated for the collected types plus the dependencies in discovery order.
                    // The first-pass descriptors are dropped.
                    _flushable.ClearCache();
                    impRes = addImportsRecursively.Select(_typeMemberResolver.CreateGeneratedFile).ToList();
                }
            }

            var additional = _memberListProvider.CollectItems().Select(_memberResolver.CreateGeneratedFile);
            impRes.AddRange(additional);

            return impRes;
        }

        private void AddImportedTypesRecursively(
            System.Collections.Generic.List<TypeDescriptor> impRes,
            System.Collections.Generic.List<Type> toImportList,
            System.Collections.Generic.List<Type> recursiveImports)
        {
            // Each level builds the graph only from descriptors created in the previous level,
            // filtered against everything already in toImportList, and recursion stops once that
            // graph is empty. A dependency shared by several descriptors in one level is added
            // once per descriptor.
            var result = _graphBuilder.BuildDependencyGraph(impRes, toImportList);

            if (result.Any())
            {
                var importedTypes = result.SelectMany(x => x.Value).ToList();
                recursiveImports.AddRange(importedTypes);

                var list = importedTypes.Select(_typeMemberResolver.CreateGeneratedFile).ToList();
                toImportList.AddRange(importedTypes);

                AddImportedTypesRecursively(list, toImportList, recursiveImports);
            }
        }
    }
}
