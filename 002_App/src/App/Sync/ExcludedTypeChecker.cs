/*
 * Decides from the engine options whether a type is excluded.
 */
using System;
using System.Linq;
using App.Contracts;
using App.Reflection.Proxies;
using TypeExtensions = App.Reflection.Proxies.TypeExtensions;

namespace App.Sync
{
    internal class ExcludedTypeChecker : ITypePredicate
    {
        private readonly IEngineOptions _options;

        public ExcludedTypeChecker(IEngineOptions options)
        {
            _options = options;
        }

        public bool IsExcludedType(Type type)
        {
            // True when a configured type is equivalent to it, when its simple Name (no namespace)
            // is listed, or when it is a constructed generic whose open definition is configured,
            // e.g. List<int> against List<>.
            return _options.Types.Any(x => TypeExtensions.IsEquivalentTo(x, type))
                   || _options.ExcludedTypeNames.Contains(type.Name)
                   || (type.IsGenericType && _options.Types.Contains(type.GetGenericTypeDefinition()));
        }
    }
}
