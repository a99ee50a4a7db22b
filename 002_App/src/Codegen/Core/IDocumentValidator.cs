/*
 * Declares Collect, one void step over a whole OpenApiDocument.
 */
namespace Codegen.Core;

internal interface IDocumentValidator
{
    void Collect(global::Microsoft.OpenApi.Models.OpenApiDocument document);
}
