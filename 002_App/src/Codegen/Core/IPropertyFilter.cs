#nullable enable
namespace Codegen.Core;

/// <summary>
/// CanWrite selects operations; RequiresCustomBody decides whether WriteBody should be used.
/// </summary>
internal interface IPropertyFilter
{
    void WriteBody(global::Codegen.Core.IOperation operation, global::App.Reflection.Proxies.ExpressionWriter writer);
    bool CanWrite(global::Codegen.Core.IOperation operation);
    bool RequiresCustomBody(global::Codegen.Core.IOperation operation);
    void Write(global::Codegen.Core.IOperation operation, global::App.Reflection.Proxies.ISourceWriter writer);
}
