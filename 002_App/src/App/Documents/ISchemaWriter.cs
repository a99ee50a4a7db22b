/*
 * Declares DispatchExtraction, taking a schema name and its OpenApiSchema.
 */
namespace App.Documents;

internal interface ISchemaWriter
{
    void DispatchExtraction(string name, global::Microsoft.OpenApi.Models.OpenApiSchema schema);
}
