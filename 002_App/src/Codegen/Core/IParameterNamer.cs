/*
 * Builds parameter code strings: one from an operation and its parse strategy, and two from lists
 * of parameters for options and for query.
 */
#nullable enable
namespace Codegen.Core;

internal interface IParameterNamer
{
    string GetParamsCode(global::Codegen.Core.IOperation operation, global::Codegen.Core.ParametersParseResult strategy);
    string GetOptionsParams(global::System.Collections.Generic.List<global::Codegen.Core.IParameter> parameters);
    string GetQueryParams(global::System.Collections.Generic.List<global::Codegen.Core.IParameter> parameters);
}
