/*
 * Declares one void step, RegisterUnreferencedSchemas, over a whole OpenApiDocument.
 */
namespace App.Documents;

internal interface IDocumentPostProcessor
{
    void RegisterUnreferencedSchemas(global::Microsoft.OpenApi.Models.OpenApiDocument document);
}
