/*
 * Declares Visit, one void step over a whole OpenApiDocument.
 */
namespace Codegen.Core;

internal interface IDocumentWriter
{
    void Visit(global::Microsoft.OpenApi.Models.OpenApiDocument document);
}
