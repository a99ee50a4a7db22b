/*
 * Builds a create-request statement string from a method, a URL and an options flag.
 */
#nullable enable
namespace Codegen.Core;

internal interface ITextJoiner
{
    string BuildCreateRequestStatement(string method, string url, bool hasOptions);
}
