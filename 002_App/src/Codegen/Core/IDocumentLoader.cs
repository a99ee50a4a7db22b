/*
 * Has the same ExtractDocument signature as App.Documents.IDocumentProcessor, but lives in the
 * Codegen.Core namespace.
 */
namespace Codegen.Core;

internal interface IDocumentLoader
{
    void ExtractDocument(global::Microsoft.OpenApi.Models.OpenApiDocument document);
}
