/*
 * Declares ProcessArraySchema, taking a schema name and its OpenApiSchema.
 */
namespace Codegen.Core;

internal interface ISchemaAliasWriter
{
    void ProcessArraySchema(string name, global::Microsoft.OpenApi.Models.OpenApiSchema schema);
}
