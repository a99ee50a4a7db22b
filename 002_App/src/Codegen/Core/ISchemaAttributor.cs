/*
 * Declares ProcessSchema, taking a schema name and its OpenApiSchema.
 */
namespace Codegen.Core;

internal interface ISchemaAttributor
{
    void ProcessSchema(string name, global::Microsoft.OpenApi.Models.OpenApiSchema schema);
}
