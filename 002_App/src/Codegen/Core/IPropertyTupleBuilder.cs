/*
 * Returns the type string, a body-setup callback that may be null, and the parse strategy as one
 * tuple.
 */
#nullable enable
namespace Codegen.Core;

internal interface IPropertyTupleBuilder
{
    (string Type, global::System.Action<global::App.Reflection.Proxies.ExpressionWriter>? MethodBodySetup, global::Codegen.Core.ParametersParseResult Strategy) BuildOperationSignature(global::Codegen.Core.IOperation operation, global::Codegen.Core.GeneratorOptions options);
}
