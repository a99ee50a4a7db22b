/*
 * Maps a PathEntry to a System.Type and converts a name to a TypeScript name.
 */
#nullable enable
namespace Abstractions;

internal interface ITypeMapper
{
    global::System.Type ResolveSchemaType(global::App.Documents.PathEntry entry);
    string ToTypeScriptName(string name);
}
