/*
 * Builds comment text for operations, services, parameters and return values; the service overload
 * takes an optional framework string.
 */
#nullable enable
namespace Codegen.Core;

internal interface ITypeExpressionBuilder
{
    string BuildOperationComment(global::Codegen.Core.IOperation operation, global::Codegen.Core.GeneratorOptions options, global::Codegen.Core.ParametersParseResult strategy);
    /// <summary>
    /// frameworkSpecificInfo defaults to null, so callers with no framework text may omit it.
    /// </summary>
    string BuildServiceComment(global::Abstractions.CodeSettings service, global::Codegen.Core.GeneratorOptions options, string? frameworkSpecificInfo = null);
    string BuildParameterComment(global::Codegen.Core.IParameter parameter);
    string BuildReturnsComment(global::Codegen.Core.IOperation operation, global::Codegen.Core.GeneratorOptions options);
}
