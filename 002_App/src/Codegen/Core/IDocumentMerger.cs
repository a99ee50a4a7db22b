/*
 * Builds operation descriptors from an OpenApiDocument into a given IRecordStore.
 */
namespace Codegen.Core;

internal interface IDocumentMerger
{
    void BuildOperationDescriptors(global::Microsoft.OpenApi.Models.OpenApiDocument document, global::App.Documents.IRecordStore store);
}
