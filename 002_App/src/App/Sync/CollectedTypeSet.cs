/*
 * Accumulates types in insertion order without duplicates. Generic types are stored by their open
 * definition, so List<int> and List<string> both collect as List<>. Generic parameters declared on
 * a generic type definition are skipped.
 */
using App.Reflection.Proxies;
using System;
using System.Collections.Generic;

namespace App.Sync
{
    class CollectedTypeSet : ITypeSelection
    {
        private readonly List<Type> collectedTypes = new List<Type>();

        public void Collect(Type type)
        {
            var isOpenGenericParameter = type.IsGenericParameter && (type.DeclaringType?.IsGenericTypeDefinition ?? false);
            if (!isOpenGenericParameter)
            {
                var definition = type.IsGenericType ? type.GetGenericTypeDefinition() : type;
                if (!collectedTypes.Contains(definition))
                {
                    collectedTypes.Add(definition);
                }
            }
        }

        public void Clear()
        {
            collectedTypes.Clear();
        }

        public IEnumerable<Type> GetCollectedTypes()
        {
            // Returns the live list, so a later Clear also empties what callers hold.
            return collectedTypes;
        }
    }
}
