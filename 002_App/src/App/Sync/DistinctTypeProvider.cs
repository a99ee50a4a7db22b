/*
 * Filters collected types to those needing output. It drops types whose definition metadata marks
 * them as .NET core types and types with a built-in mapping. Duplicates are then removed with
 * TypeEqualityComparer, keeping the first occurrence.
 */
using App.Contracts;
using App.Reflection.Proxies;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Sync
{
    class DistinctTypeProvider : ITypeCollector
    {
        private readonly ITypeSelection typeSelection;
        private readonly ITypeInfoProvider typeInfoProvider;

        public DistinctTypeProvider(ITypeSelection selection, ITypeInfoProvider infoProvider)
        {
            typeSelection = selection;
            typeInfoProvider = infoProvider;
        }

        public List<Type> GetDistinctTypes()
        {
            return typeSelection.GetCollectedTypes()
                .Where((type) => typeInfoProvider.ResolveDefinition(type)?.IsDotNetCoreType != true)
                .Where((type) => BuiltInTypeMappings.GetMappings().All((mapping) => mapping.ClrType != type))
                .Distinct(new TypeEqualityComparer())
                .ToList();
        }
    }
}
