/*
 * Builds an ExtractionBatch from a list of path entries.
 */
#nullable enable
namespace Abstractions;

internal interface IInterfaceBuilder
{
    global::Abstractions.ExtractionBatch BuildSchema(global::System.Collections.Generic.List<global::App.Documents.PathEntry> entries);
}
