/*
 * Declares one alias-writing operation over a list of path entries, given a type map and a
 * selector map.
 */
#nullable enable
namespace Abstractions;

internal interface IAliasWriter
{
    /// <summary>
    /// options defaults to null, so callers may omit it.
    /// </summary>
    void WriteAliases(global::App.Reflection.Proxies.SchemaDefinition definition, global::System.Collections.Generic.List<global::App.Documents.PathEntry> entries, global::System.Collections.Generic.IDictionary<string, global::App.Reflection.Proxies.IMetadataBag> types, global::System.Collections.Generic.IDictionary<string, global::App.Documents.ExtractionSelector> selectors, global::Codegen.Core.GeneratorOptions? options = null);
}
