/*
 * Rewrites an operation's path template into a string under options and a parse strategy.
 */
#nullable enable
namespace Codegen.Core;

internal interface ITypeNamer
{
    string RewritePathTemplate(global::Codegen.Core.IOperation operation, global::Codegen.Core.GeneratorOptions options, global::Codegen.Core.ParametersParseResult strategy);
}
