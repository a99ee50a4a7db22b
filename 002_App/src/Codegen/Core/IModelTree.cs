/*
 * Public read-only views: a tree holding a current operation, a service class and an operation
 * list, and the node type that list uses.
 */
#nullable enable
namespace Codegen.Core;

public interface IModelTree
{
    global::Codegen.Core.IModelNode GetCurrentOperation { get; }
    global::Codegen.Core.INamed GetServiceClass { get; }
    global::System.Collections.Generic.IReadOnlyList<global::Codegen.Core.IModelNode> GetAllServiceOperations { get; }
}
/// <summary>
/// Three of its four properties are nullable strings.
/// </summary>
public interface IModelNode
{
    string? GetOperationId { get; }
    global::Codegen.Core.PropertyKind GetHttpMethod { get; }
    string? GetSummary { get; }
    string? GetDescription { get; }
}
