/*
 * Generates an ApiDescription straight from a whole OpenApiDocument.
 */
namespace Codegen.Core;

internal interface IClientFactory
{
    global::App.Documents.ApiDescription Generate(global::Microsoft.OpenApi.Models.OpenApiDocument document);
}
