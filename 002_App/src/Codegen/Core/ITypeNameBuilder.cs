/*
 * Builds strings for operations and service classes using an InjectableBuilder.
 */
#nullable enable
namespace Codegen.Core;

internal interface ITypeNameBuilder
{
    /// <summary>
    /// BuildOperationWithCounts, BuildOperation and BuildOperationWithoutResult each take an
    /// operation and the builder.
    /// </summary>
    string BuildOperationWithCounts(global::Codegen.Core.IOperation operation, global::Codegen.Angular.InjectableBuilder builder);
    /// <summary>
    /// Only this overload takes an explicit ParametersParseResult strategy.
    /// </summary>
    string BuildOperation(global::Codegen.Core.IOperation operation, global::Codegen.Angular.InjectableBuilder builder, global::Codegen.Core.ParametersParseResult strategy);
    /// <summary>
    /// Works on a CodeSettings service rather than on an operation.
    /// </summary>
    string BuildServiceClass(global::Abstractions.CodeSettings service, global::Codegen.Angular.InjectableBuilder builder);
    string BuildOperationWithoutResult(global::Codegen.Core.IOperation operation, global::Codegen.Angular.InjectableBuilder builder);
}
