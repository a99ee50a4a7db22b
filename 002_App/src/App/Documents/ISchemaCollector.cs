/*
 * Declares EmitSchema, which takes a schema name and its OpenApiSchema.
 */
namespace App.Documents;

internal interface ISchemaCollector
{
    void EmitSchema(string name, global::Microsoft.OpenApi.Models.OpenApiSchema schema);
}
