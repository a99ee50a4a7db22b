/*
 * Pairs an int Priority with CanHandle and GenerateType, both of which take a name and an
 * OpenApiSchema.
 */
namespace Codegen.Core;

internal interface IEnumValueReader
{
    int Priority { get; }
    bool CanHandle(string name, global::Microsoft.OpenApi.Models.OpenApiSchema schema);
    void GenerateType(string name, global::Microsoft.OpenApi.Models.OpenApiSchema schema);
}
