namespace Codegen.Core;

/// <summary>
/// Exports a whole OpenAPI document.
/// </summary>
internal interface IDocumentExporter
{
    void Export(global::Microsoft.OpenApi.Models.OpenApiDocument document);
}
