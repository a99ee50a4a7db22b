/*
 * Lists four HTTP verbs numbered 0 to 3, followed by five non-verb values.
 */
namespace App.Documents;

internal enum HttpMethodKind
{
    Get = 0,
    Post = 1,
    Put = 2,
    Delete = 3,
    BuiltIn = 4,
    Component = 5,
    Inline = 6,
    Property = 7,
    OpenApiRequestBody = 8,
}
