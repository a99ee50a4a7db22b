using System.Collections.Generic;
using Abstractions;
using App.Documents;
using App.Reflection.Proxies;
using Codegen.Core;

namespace TypeScriptGeneration
{
    /// <summary>
    /// Keeps the known dictionary types and the fallback type used for resolution.
    /// </summary>
    internal class TypeRegistry : IDictionaryTypeTable
    {
        /// <summary>
        /// The type returned when a type is resolved.
        /// </summary>
        private IResolverSource _fallbackType;

        /// <summary>
        /// The registered dictionary types mapped by their names.
        /// </summary>
        private readonly Dictionary<string, (string, IResolverSource)> _registeredTypes = new Dictionary<string, (string, IResolverSource)>();

        /// <summary>
        /// Gets the registered dictionary types.
        /// </summary>
        public IReadOnlyDictionary<string, (string, IResolverSource)> DictionaryTypes
        {
            // Exposes the live inner dictionary; a later Register call changes what an earlier
            // reader sees.
            get
            {
                return this._registeredTypes;
            }
        }

        /// <summary>
        /// Gets the fallback type.
        /// </summary>
        public IResolverSource GetFallbackType
        {
            get
            {
                return this._fallbackType;
            }
        }

        /// <summary>
        /// Resolves the type for the specified schema.
        /// </summary>
        /// <param name="schema">The schema to resolve.</param>
        /// <param name="path">The path entries leading to the schema.</param>
        /// <param name="generatedTypes">Collection of previously generated type references.</param>
        /// <param name="dictionaryTypes">Collection of dictionary types with their names and type information.</param>
        /// <param name="options">The generator options.</param>
        /// <returns>The fallback type.</returns>
        public IResolverSource ResolveType(
            SchemaDefinition schema,
            List<PathEntry> path,
            IDictionary<string, IMetadataBag> generatedTypes,
            IDictionary<string, (string, IResolverSource)> dictionaryTypes,
            GeneratorOptions options = null)
        {
            // Every argument is ignored; the result is always the registered fallback, whatever
            // the schema or path.
            return this._fallbackType;
        }

        /// <summary>
        /// Replaces the registered dictionary types and the fallback type.
        /// </summary>
        /// <param name="dictionaryTypes">The dictionary types to register.</param>
        /// <param name="fallbackType">The fallback type.</param>
        public void Register(IReadOnlyDictionary<string, (string, IResolverSource)> dictionaryTypes, IResolverSource fallbackType)
        {
            // Register replaces the whole table rather than merging; entries from an earlier call
            // do not survive.
            this._fallbackType = fallbackType;
            this._registeredTypes.Clear();
            foreach (var entry in dictionaryTypes)
            {
                // Uses the indexer, so a duplicate key keeps the last value instead of throwing.
                this._registeredTypes[entry.Key] = entry.Value;
            }
        }

        /// <summary>
        /// Determines whether a dictionary type with the specified name is registered.
        /// </summary>
        /// <param name="typeName">The type name to check.</param>
        /// <returns>True if the type is registered; otherwise, false.</returns>
        public bool ContainsType(string typeName)
        {
            // Matching uses the default string comparer, so it is case-sensitive.
            return this._registeredTypes.ContainsKey(typeName);
        }

        /// <summary>
        /// Gets the registered dictionary type with the specified name.
        /// </summary>
        /// <param name="typeName">The type name to look up.</param>
        /// <param name="typeInfo">The registered type information, if found.</param>
        /// <returns>True if the type is registered; otherwise, false.</returns>
        public bool TryGetType(string typeName, out (string, IResolverSource) typeInfo)
        {
            return this._registeredTypes.TryGetValue(typeName, out typeInfo);
        }
    }
}
