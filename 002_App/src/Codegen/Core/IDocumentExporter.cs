/*
 * Declares Process, one void step over a whole OpenApiDocument.
 */
namespace Codegen.Core;

internal interface IDocumentExporter
{
    void Process(global::Microsoft.OpenApi.Models.OpenApiDocument document);
}
