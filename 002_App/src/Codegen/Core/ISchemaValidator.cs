/*
 * Declares Handle for a named OpenApiSchema, with the same signature as ISchemaExporter.
 */
namespace Codegen.Core;

internal interface ISchemaValidator
{
    void Handle(string name, global::Microsoft.OpenApi.Models.OpenApiSchema schema);
}
