/*
 * Declares one method that takes a read-only map of dictionary type names to (TypeName, File)
 * pairs.
 */
#nullable enable
namespace Abstractions;

internal interface IDictionaryTypeWriter
{
    void RegisterDictionaryTypes(global::System.Collections.Generic.IReadOnlyDictionary<string, (string TypeName, global::App.Reflection.Proxies.IResolverSource File)> dictionaryTypes);
}
