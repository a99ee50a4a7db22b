/*
 * Declares ExecutePipeline, one void step over a whole OpenApiDocument.
 */
namespace Codegen.Core;

internal interface IDocumentCleaner
{
    void ExecutePipeline(global::Microsoft.OpenApi.Models.OpenApiDocument document);
}
