/*
 * Groups union-name helpers that work on either a PathEntry or a plain string name.
 */
#nullable enable
namespace Abstractions;

internal interface INameSanitizer
{
    string ResolveUnionName(global::App.Documents.PathEntry entry);
    string GetUnionTypeName(global::App.Documents.PathEntry entry);
    string ResolveUnionName(string name);
    bool IsUnionType(string name);
    string StripUnionSuffix(string name);
}
