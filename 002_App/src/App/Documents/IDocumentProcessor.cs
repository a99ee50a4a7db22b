/*
 * Declares ExtractDocument, one void step over a whole OpenApiDocument.
 */
namespace App.Documents;

internal interface IDocumentProcessor
{
    void ExtractDocument(global::Microsoft.OpenApi.Models.OpenApiDocument document);
}
