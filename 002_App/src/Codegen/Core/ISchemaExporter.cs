/*
 * Declares Handle for a named OpenApiSchema, with the same signature as ISchemaValidator.
 */
namespace Codegen.Core;

internal interface ISchemaExporter
{
    void Handle(string name, global::Microsoft.OpenApi.Models.OpenApiSchema schema);
}
