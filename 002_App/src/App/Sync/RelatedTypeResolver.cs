/*
 * Selects which collected types a target type's output should reference. When Writer is
 * LoadOrder.Visible, all distinct types are returned unfiltered. Otherwise the target itself is
 * dropped. A candidate stays if it is equivalent to a generated type, or if its base type is
 * equivalent to one and the candidate is not a generic parameter.
 */
using App.Contracts;
using App.Reflection.Proxies;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Sync
{
    class RelatedTypeResolver : ITypeExpander
    {
        private readonly ITypeInfoProvider typeInfoProvider;
        private readonly IEngineOptions options;
        private readonly ITypeListProvider typeListProvider;
        private readonly ITypeCollector typeCollector;
        public RelatedTypeResolver(ITypeInfoProvider infoProvider, IEngineOptions engineOptions, ITypeListProvider listProvider, ITypeCollector collector)
        {
            typeInfoProvider = infoProvider;
            options = engineOptions;
            typeListProvider = listProvider;
            typeCollector = collector;
        }

        public List<Type> CollectRelevantTypes(Type targetType)
        {
            var types = typeCollector.GetDistinctTypes();
            if (options.Writer == LoadOrder.Visible)
            {
                return types.ToList();
            }

            // Because && binds tighter than ||, the generic-parameter check applies only to the
            // base-type branch. The generated-type list is fetched again for each candidate.
            return types.Where((candidate) => !App.Reflection.Proxies.TypeExtensions.IsEquivalentTo(targetType, candidate) && (
                typeListProvider.GetGeneratedTypes().Any((generated) => App.Reflection.Proxies.TypeExtensions.IsEquivalentTo(generated, candidate))
                || typeListProvider.GetGeneratedTypes().Any((generated) => App.Reflection.Proxies.TypeExtensions.IsEquivalentTo(generated, candidate.BaseType)) && !candidate.IsGenericParameter))
                .ToList();
        }
    }
}
