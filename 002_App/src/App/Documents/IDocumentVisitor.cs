/*
 * Declares ExtractFromDocument, one void step over a whole OpenApiDocument.
 */
namespace App.Documents;

internal interface IDocumentVisitor
{
    void ExtractFromDocument(global::Microsoft.OpenApi.Models.OpenApiDocument document);
}
