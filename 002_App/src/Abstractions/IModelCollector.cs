/*
 * Declares EmitExtractedTypes, taking a definition and a list of path entries.
 */
#nullable enable
namespace Abstractions;

internal interface IModelCollector
{
    void EmitExtractedTypes(global::App.Reflection.Proxies.SchemaDefinition definition, global::System.Collections.Generic.List<global::App.Documents.PathEntry> entries);
}
