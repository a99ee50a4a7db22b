/*
 * Reads and assigns type names on operations; both Get methods may return null, and
 * CollectOperationTypes writes into an ExpressionWriter.
 */
#nullable enable
namespace Codegen.Core;

internal interface ICommentWriter
{
    string? GetParameterTypeName(global::Codegen.Core.IParameter parameter);
    string? GetReturnTypeName(global::Codegen.Core.IOperationReturn result);
    void AssignParameterTypes(global::Codegen.Core.IOperation operation);
    void CollectOperationTypes(global::Codegen.Core.IOperation operation, global::App.Reflection.Proxies.ExpressionWriter writer);
}
