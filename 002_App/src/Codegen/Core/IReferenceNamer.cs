/*
 * Converts between references, schema types and identifiers; nullable annotations are off here,
 * and format defaults to null.
 */
namespace Codegen.Core;

internal interface IReferenceNamer
{
    string ExtractName(string reference);
    string MapSchemaType(string type, string format = null);
    /// <summary>
    /// BuildComponentRef accepts a nullable ReferenceType, while GetComponentFolder requires a
    /// value.
    /// </summary>
    string BuildComponentRef(global::System.Nullable<global::Microsoft.OpenApi.Models.ReferenceType> type, string name);
    string GetComponentFolder(global::Microsoft.OpenApi.Models.ReferenceType type);
    bool RequiresReference(global::Microsoft.OpenApi.Models.OpenApiSchema schema);
    string ToIdentifier(string name);
    string ToPascalCase(string name);
}
