/*
 * Builds operation, method and service names as strings, each under GeneratorOptions and most with
 * a service name.
 */
#nullable enable
namespace Codegen.Core;

internal interface IFileNameBuilder
{
    /// <summary>
    /// Unlike ResolveMethodName, also receives a usedNames set and the whole operation list beside
    /// the operation being named.
    /// </summary>
    string ResolveOperationName(global::Codegen.Core.IOperation operation, global::System.Collections.Generic.HashSet<string> usedNames, string serviceName, global::System.Collections.Generic.IEnumerable<global::Codegen.Core.IOperation> operations, global::Codegen.Core.GeneratorOptions options);
    string ResolveMethodName(global::Codegen.Core.IOperation operation, string serviceName, global::Codegen.Core.GeneratorOptions options);
    string ExtractOperationName(string operationId, string serviceName, global::Codegen.Core.GeneratorOptions options);
    string ServiceClassName(string name, global::Codegen.Core.GeneratorOptions options);
    string ServiceDocumentName(string name, global::Codegen.Core.GeneratorOptions options);
}
