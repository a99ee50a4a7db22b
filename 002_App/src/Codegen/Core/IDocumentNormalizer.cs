/*
 * Declares ProcessDocument, one void step over a whole OpenApiDocument.
 */
namespace Codegen.Core;

internal interface IDocumentNormalizer
{
    void ProcessDocument(global::Microsoft.OpenApi.Models.OpenApiDocument document);
}
