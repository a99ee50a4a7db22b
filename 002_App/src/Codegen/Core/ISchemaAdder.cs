/*
 * Declares Map, taking a schema name and its OpenApiSchema.
 */
namespace Codegen.Core;

internal interface ISchemaAdder
{
    void Map(string name, global::Microsoft.OpenApi.Models.OpenApiSchema schema);
}
