/*
 * Loads an OpenApiDocument from a string path.
 */
namespace Codegen.Core;

internal interface IDocumentLoaderByPath
{
    global::Microsoft.OpenApi.Models.OpenApiDocument Load(string path);
}
