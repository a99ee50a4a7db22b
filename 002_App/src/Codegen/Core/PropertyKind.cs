#nullable enable
namespace Codegen.Core;

/// <summary>
/// Public, unlike most of these contracts; despite its name it lists HTTP verbs.
/// </summary>
public enum PropertyKind
{
    Get = 0,
    Post = 1,
    Put = 2,
    Delete = 3,
    Patch = 4,
    Head = 5,
    Options = 6,
    Trace = 7,
}
/// <summary>
/// GetName may return null.
/// </summary>
public interface INamed
{
    string? GetName();
}
