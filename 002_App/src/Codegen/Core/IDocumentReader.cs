/*
 * Declares ExtractDocumentRequestBodies, one void step over a whole OpenApiDocument.
 */
namespace Codegen.Core;

internal interface IDocumentReader
{
    void ExtractDocumentRequestBodies(global::Microsoft.OpenApi.Models.OpenApiDocument document);
}
