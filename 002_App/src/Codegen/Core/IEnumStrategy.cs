/*
 * Pairs an int Priority with Matches and GetKind, both of which take an OpenApiSchema.
 */
namespace Codegen.Core;

internal interface IEnumStrategy
{
    int Priority { get; }
    bool Matches(global::Microsoft.OpenApi.Models.OpenApiSchema schema);
    global::App.Documents.SchemaKind GetKind(global::Microsoft.OpenApi.Models.OpenApiSchema schema);
}
