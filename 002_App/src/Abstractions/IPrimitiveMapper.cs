/*
 * Answers questions about type names; ResolveTypeReference returns object, so callers must cast
 * its result.
 */
#nullable enable
namespace Abstractions;

internal interface IPrimitiveMapper
{
    object ResolveTypeReference(string name);
    global::System.Type GetPrimitiveType(string name);
    bool IsBuiltInTypeName(string name);
    bool IsRegisteredTypeName(string name);
    string ToPascalCase(string name);
}
