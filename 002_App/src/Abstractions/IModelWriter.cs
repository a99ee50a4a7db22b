/*
 * Declares RegisterInterface for a single PathEntry, with type and selector dictionaries keyed by
 * PathEntry rather than by name.
 */
#nullable enable
namespace Abstractions;

internal interface IModelWriter
{
    /// <summary>
    /// options defaults to null and may be omitted.
    /// </summary>
    void RegisterInterface(global::App.Reflection.Proxies.SchemaDefinition definition, global::App.Documents.PathEntry entry, global::System.Collections.Generic.Dictionary<global::App.Documents.PathEntry, global::App.Reflection.Proxies.IMetadataBag> types, global::System.Collections.Generic.Dictionary<global::App.Documents.PathEntry, global::App.Documents.ExtractionSelector> selectors, global::Codegen.Core.GeneratorOptions? options = null);
}
