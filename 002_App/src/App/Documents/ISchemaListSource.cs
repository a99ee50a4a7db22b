/*
 * Builds a list of OperationContext from a whole OpenApiDocument.
 */
namespace App.Documents;

internal interface ISchemaListSource
{
    global::System.Collections.Generic.List<global::App.OpenApi.OperationContext> BuildOperations(global::Microsoft.OpenApi.Models.OpenApiDocument document);
}
