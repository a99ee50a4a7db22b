/*
 * Selects the types to generate. It filters source types by configured namespace patterns, export
 * patterns and filters, then by the filter list, and adds the base types of nullable enum models
 * from the handlers. The same types go into _generateTypes, which also gets a nullable form of
 * each enum. _generateTypes is rebuilt on each Collect call and exposed through GetGeneratedTypes,
 * so Collect must run first. The result drops alias types and excluded types and replaces the
 * others with their resolved base types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using App.Contracts;
using App.Reflection.Proxies;

namespace App.Sync
{
    internal class TypeCollector : ITypeListProvider
    {
        private readonly ITypePredicate _typePredicate;

        private readonly ITypeInfoProvider _typeService;

        private readonly ITypeFilterList _typeFilterList;

        private readonly ITypeSource _typeSource;

        private readonly IEngineOptions _config;

        private readonly List<Type> _generateTypes = new List<Type>();

        public TypeCollector(ITypePredicate typePredicate, ITypeInfoProvider typeService,
            ITypeFilterList typeFilterList, ITypeSource typeSource, IEngineOptions config)
        {
            _typePredicate = typePredicate;
            _typeService = typeService;
            _typeFilterList = typeFilterList;
            _typeSource = typeSource;
            _config = config;
        }

        public List<Type> Collect()
        {
            // Cleared so repeated calls do not accumulate entries from earlier runs.
            _generateTypes.Clear();
            var types = _typeSource.GetTypes().ToList();
            var selectedTypes = new List<Type>();
            // With no exports, namespace patterns or filters configured, every source type is kept;
            // otherwise a type is kept if any namespace pattern matches its namespace, any export
            // pattern matches its name, or a filter accepts it.
            var publicTypes = !_config.Exports.Any() &&
                              !_config.NamespacePatterns.Any() &&
                              !_config.Filters.Any()
                ? types
                : types.Where(type =>
                    _config.NamespacePatterns.Any(
                        x => type.Namespace != null && Regex.Match(type.Namespace, x.Name).Success)
                    || _config.Exports.Any(
                        x => Regex.Match(RemoveGeneric(type.Name), x.Name).Success)
                    || MatchesAnyFilter(type)).ToList();

            publicTypes = _typeFilterList.FilterTypes(publicTypes);

            // Types reach selectedTypes and _generateTypes in the same order, and only
            // _generateTypes later gets the nullable enum wrappers.
            selectedTypes.AddRange(publicTypes);
            _generateTypes.AddRange(selectedTypes);

            var nullableTypes =
                _config.Handlers.SelectMany(x => x.Models).Where(x => x.IsNullableEnum())
                    .Select(x => x.BaseType()).ToArray();
            selectedTypes.AddRange(nullableTypes);
            _generateTypes.AddRange(nullableTypes);

            // Only _generateTypes is changed here; the returned selection never contains these
            // wrappers.
            AddNullableEnumTypes(_generateTypes);
            // Each alias receives the full selection before alias and excluded types are removed.
            _config.Aliases.ForEach(x => x.Types(selectedTypes));
            // Alias types are removed first, then the remaining types are mapped to base types,
            // and the exclusion check runs on those mapped types.
            return selectedTypes.Where(x => _typeService.ResolveDefinition(x)?.IsAliasType() != true)
                .Select(x => _typeService.ResolveDefinition(x)?.BaseType() ?? x).ToList().Where(x => !_typePredicate.IsExcludedType(x)).ToList();
        }

        /// <summary>
        /// A wrapped type is unwrapped before the filters see it, and the first filter that accepts
        /// it ends the search.
        /// </summary>
        private bool MatchesAnyFilter(Type type)
        {
            var wrappedType = type as WrappedType;
            var extendedType = wrappedType != null ? wrappedType.Inner : type;
            if (_config.Filters.Any())
            {
                foreach (var filter in _config.Filters)
                {
                    if (filter(extendedType))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public List<Type> GetGeneratedTypes() => _generateTypes;

        /// <summary>
        /// Strips the generic arity suffix, so "Dictionary`2" becomes "Dictionary". This lets an
        /// export pattern such as "^Dictionary$" match generic types. Regex.Match is unanchored, so
        /// a pattern "Order" also matches "OrderItem".
        /// </summary>
        private static string RemoveGeneric(string name)
        {
            var indexOfTick = name.IndexOf('`');
            if (indexOfTick <= -1)
            {
                return name;
            }

            return name.Substring(0, indexOfTick);
        }

        private void AddNullableEnumTypes(List<Type> typeList)
        {
            var nullableEnumTypes = new List<Type>();
            foreach (var type in typeList.Where(x => x.IsEnum))
            {
                if (Nullable.GetUnderlyingType(type) != null)
                {
                    nullableEnumTypes.Add(type);
                    continue;
                }

                // With handlers present, Nullable<T> is wrapped in metadata and added to the first
                // handler's Models, so each Collect call adds another entry there.
                var closedType = typeof(Nullable<>).MakeGenericType(type);
                if (_config.Handlers.Any())
                {
                    var firstHandler = _config.Handlers.First();
                    var wrappedType = new WrappedType(closedType);
                    var metadata = new TypeMetadata(firstHandler.Models, wrappedType);
                    metadata.Set(string.Empty);
                    metadata.SetNullable(false);
                    wrappedType.Node = metadata;
                    firstHandler.Models.Add(metadata);
                    nullableEnumTypes.Add(wrappedType);
                    continue;
                }

                nullableEnumTypes.Add(closedType);
            }

            // New types are added after the loop because the loop is still enumerating typeList,
            // and changing a list while enumerating it throws.
            typeList?.AddRange(nullableEnumTypes);
        }
    }
}
