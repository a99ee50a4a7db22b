/*
 * Copies dictionary type entries, each keyed by reference and holding a name with its source, into
 * the shared ComponentsModel's DictionaryDefinitions.
 */
using System;
using System.Collections.Generic;
using Abstractions;
using App.Reflection.Proxies;

namespace TypeScriptGeneration
{
    internal class DictionaryTypeRegistrar : IDictionaryTypeWriter
    {
        private ComponentsModel _components;

        public DictionaryTypeRegistrar(ComponentsModel components)
        {
            _components = components;
        }
        
        public void RegisterDictionaryTypes(IReadOnlyDictionary<string, ValueTuple<string, IResolverSource>> dictionaryTypes)
        {
            foreach (KeyValuePair<string, ValueTuple<string, IResolverSource>> entry in dictionaryTypes)
            {
                // The indexer assignment lets a later entry overwrite an existing key instead of
                // throwing.
                _components.DictionaryDefinitions[entry.Key] = entry.Value;
            }
        }
    }
}
