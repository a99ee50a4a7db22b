/*
 * Builds request and literal strings for an operation: URL, path parameters, headers, body and
 * form parameters.
 */
#nullable enable
namespace Codegen.Core;

internal interface ITypeNameFormatter
{
    string GenerateRequest(global::Codegen.Core.IOperation operation, global::Codegen.Angular.InjectableBuilder builder);
    /// <summary>
    /// Adds a ParametersParseResult strategy to the arguments GenerateRequest takes.
    /// </summary>
    string GenerateRequestWithParameters(global::Codegen.Core.IOperation operation, global::Codegen.Angular.InjectableBuilder builder, global::Codegen.Core.ParametersParseResult strategy);
    string BuildUrlLiteral(global::Codegen.Core.IOperation operation, global::Codegen.Angular.InjectableBuilder builder);
    /// <summary>
    /// BuildPathParamsLiteral, BuildBodyLiteral and BuildFormParamsLiteral need only the operation;
    /// the URL and header builders also take the builder.
    /// </summary>
    string BuildPathParamsLiteral(global::Codegen.Core.IOperation operation);
    string BuildHeaders(global::Codegen.Core.IOperation operation, global::Codegen.Angular.InjectableBuilder builder);
    string BuildBodyLiteral(global::Codegen.Core.IOperation operation);
    string BuildFormParamsLiteral(global::Codegen.Core.IOperation operation);
}
