/*
 * Resolves schemas to ExtractedValue; ResolveReference, ResolveSchema and GetPrimitiveType may
 * return null, while BuildSchema is declared non-nullable.
 */
#nullable enable
namespace Abstractions;

internal interface ITypeSanitizer
{
    global::Abstractions.ExtractedValue? ResolveReference(global::App.Documents.ParameterDetails details);
    global::Abstractions.ExtractedValue? ResolveSchema(global::App.Documents.PathEntry entry);
    global::Abstractions.ExtractedValue BuildSchema(global::App.Documents.PathEntry entry);
    /// <summary>
    /// ResolveAll returns nothing and takes a whole list of entries at once.
    /// </summary>
    void ResolveAll(global::System.Collections.Generic.List<global::App.Documents.PathEntry> entries);
    global::System.Type? GetPrimitiveType(global::App.Documents.PathEntry entry);
}
