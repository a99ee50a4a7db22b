/*
 * Builds, on the first GetNameParts call, one naming entry per type from the type list provider
 * and keeps the list until ClearCache drops it. Each entry stores the type, the labeler's output
 * path in SimpleName, a file name in Namespace (the definition's file name, or else the
 * kebab-cased formatted type name) and a suffix built from the generic arguments in AssemblyName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Contracts;
using App.Reflection.Proxies;

namespace App.Sync
{
    internal class LazyEntryProvider : IFlushable
    {
        private readonly ITypeInfoProvider _typeInfoProvider;
        private readonly ITypeListProvider _typeListProvider;
        private readonly ITypeLabeler _dependencyPathGenerator;
        private readonly IStringTransform _valueToFileNameConverter;
        private readonly IPropertyNamer _propertyNamer;

        /// <summary>
        /// Null means the list has not been built yet or was cleared; the next GetNameParts call
        /// rebuilds it.
        /// </summary>
        private List<TypeNameParts> _generatedTypes;

        public LazyEntryProvider(ITypeInfoProvider typeInfoProvider, ITypeListProvider typeListProvider, ITypeLabeler dependencyPathGenerator, IStringTransform valueToFileNameConverter, IPropertyNamer propertyNamer)
        {
            _typeInfoProvider = typeInfoProvider;
            _typeListProvider = typeListProvider;
            _dependencyPathGenerator = dependencyPathGenerator;
            _valueToFileNameConverter = valueToFileNameConverter;
            _propertyNamer = propertyNamer;
        }

        public List<TypeNameParts> GetNameParts()
        {
            // ToList runs the lazy generator once and stores the result, so repeated calls return
            // the same list instance.
            return _generatedTypes ?? (_generatedTypes = GenerateEntries().ToList());
        }

        public void ClearCache()
        {
            _generatedTypes = null;
        }

        private IEnumerable<TypeNameParts> GenerateEntries()
        {
            // The provider's types are copied with ToList before any entry is yielded.
            foreach (var type in _typeListProvider.GetGeneratedTypes().ToList())
            {
                // A missing definition or an empty file name leads to the kebab-cased formatted
                // name below.
                var fileName = _typeInfoProvider.ResolveDefinition(type)?.GetFileName();

                yield return new TypeNameParts()
                {
                    TargetType = type,
                    SimpleName = _dependencyPathGenerator.GetOutputPath(type),
                    Namespace = string.IsNullOrEmpty(fileName) ? _valueToFileNameConverter.ToKebabCase(_propertyNamer.FormatName(type)) : fileName,
                    AssemblyName = GetGenericSuffix(type),
                };
            }
        }

        /// <summary>
        /// Generic types get "-" plus the kebab-cased names of their type arguments joined by "-",
        /// e.g. Pair&lt;Foo, Bar&gt; gives "-" + kebab(Foo) + "-" + kebab(Bar); non-generic types
        /// get an empty string.
        /// </summary>
        private string GetGenericSuffix(Type type)
        {
            if (type.IsGenericType)
            {
                var argumentNames = type.GetGenericArguments().Select(GetTypeFileName).ToArray();
                if (!argumentNames.Any())
                {
                    return string.Empty;
                }

                return "-" + string.Join("-", argumentNames);
            }

            return string.Empty;
        }

        private string GetTypeFileName(Type type)
        {
            return _valueToFileNameConverter.ToKebabCase(type.Name);
        }
    }
}
