/*
 * Declares WriteSchema over an ExtractionSelector and a PathEntry.
 */
#nullable enable
namespace Abstractions;

internal interface IPropertyAssigner
{
    void WriteSchema(global::App.Documents.ExtractionSelector selector, global::App.Documents.PathEntry entry);
}
