/*
 * Returns a named (Type, DefaultValue) string pair for an operation, given its strategy and a
 * parameter namer.
 */
#nullable enable
namespace Codegen.Core;

internal interface IParameterTupleBuilder
{
    (string Type, string DefaultValue) BuildParameters(global::Codegen.Core.IOperation operation, global::Codegen.Core.ParametersParseResult strategy, global::Codegen.Core.IParameterNamer namer);
}
