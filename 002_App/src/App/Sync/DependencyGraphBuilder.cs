/*
 * Maps each descriptor's CLR type to the dependency types that still need handling. Known types,
 * ignored definitions, open generic parameters and built-in mapped types are filtered out, and
 * Nullable<T> is reduced to T on both sides. TypeDescriptorSource calls it repeatedly, with a
 * growing known-type list, until the map comes back empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Contracts;
using App.Reflection.Proxies;

namespace App.Sync
{
    internal class DependencyGraphBuilder : ITypeGraphBuilder
    {
        private readonly ITypeInfoProvider _typeInfoProvider;

        public DependencyGraphBuilder(ITypeInfoProvider typeInfoProvider)
        {
            _typeInfoProvider = typeInfoProvider;
        }

        public Dictionary<Type, ICollection<Type>> BuildDependencyGraph(IEnumerable<TypeDescriptor> descriptors, IEnumerable<Type> knownTypes)
        {
            var result = new Dictionary<Type, ICollection<Type>>();
            var knownTypeList = knownTypes.ToList();

            foreach (var descriptor in descriptors)
            {
                var type = descriptor.ClrType;
                // GetUnderlyingType returns null for anything that is not Nullable<T>, so int? is
                // keyed as int while string stays string.
                var underlyingType = Nullable.GetUnderlyingType(type);

                if (underlyingType != null)
                {
                    type = underlyingType;
                }

                var dependencies = GetEligibleDependencies(descriptor.Dependencies, knownTypeList);

                // Nullable dependencies are swapped for their single generic argument and moved to
                // the end, e.g. [int?, Foo] becomes [Foo, int].
                var nullableDependencies = dependencies.Where(x => Nullable.GetUnderlyingType(x) != null).ToList();
                nullableDependencies.ForEach(x => dependencies.Remove(x));

                var underlyingDependencies = nullableDependencies.Select(x => x.GetGenericArguments().First());
                dependencies.AddRange(underlyingDependencies);

                // The first descriptor for a type wins. A type left with no dependencies gets no
                // entry, so an empty map means nothing more to import.
                if (!result.ContainsKey(type) && dependencies.Any())
                {
                    result.Add(type, dependencies);
                }
            }

            return result;
        }

        private List<Type> GetEligibleDependencies(IEnumerable<Type> dependencies, IEnumerable<Type> excludedTypes)
        {
            // A dependency is kept only when its definition is not marked ignored (a missing
            // definition counts as not ignored), it is not in excludedTypes, it is not an open
            // generic parameter and no built-in mapping uses it. Duplicates are removed.
            return dependencies
                .Where(x => _typeInfoProvider.ResolveDefinition(x)?.IsIgnored != true
                            && !excludedTypes.Contains(x)
                            && !x.IsGenericParameter
                            && BuiltInTypeMappings.GetMappings().All(m => m.ClrType != x))
                .Distinct()
                .ToList();
        }
    }
}
