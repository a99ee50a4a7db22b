/*
 * Holds dictionary types as name-to-(TypeName, File) pairs, with a fallback source, registration,
 * lookup and a ResolveType step.
 */
#nullable enable
namespace Abstractions;

internal interface IDictionaryTypeTable
{
    /// <summary>
    /// Exposes the table read-only; the interface's only member that adds entries is Register.
    /// </summary>
    global::System.Collections.Generic.IReadOnlyDictionary<string, (string TypeName, global::App.Reflection.Proxies.IResolverSource File)> DictionaryTypes { get; }
    global::App.Reflection.Proxies.IResolverSource GetFallbackType { get; }
    /// <summary>
    /// Takes its own dictionaryTypes map as a parameter, separate from the DictionaryTypes
    /// property.
    /// </summary>
    global::App.Reflection.Proxies.IResolverSource ResolveType(global::App.Reflection.Proxies.SchemaDefinition definition, global::System.Collections.Generic.List<global::App.Documents.PathEntry> entries, global::System.Collections.Generic.IDictionary<string, global::App.Reflection.Proxies.IMetadataBag> types, global::System.Collections.Generic.IDictionary<string, (string TypeName, global::App.Reflection.Proxies.IResolverSource File)> dictionaryTypes, global::Codegen.Core.GeneratorOptions? options = null);
    void Register(global::System.Collections.Generic.IReadOnlyDictionary<string, (string TypeName, global::App.Reflection.Proxies.IResolverSource File)> dictionaryTypes, global::App.Reflection.Proxies.IResolverSource file);
    bool ContainsType(string name);
    /// <summary>
    /// Follows the Try pattern: it returns whether name is present and passes the pair out through
    /// typeInfo.
    /// </summary>
    bool TryGetType(string name, out (string TypeName, global::App.Reflection.Proxies.IResolverSource File) typeInfo);
}
