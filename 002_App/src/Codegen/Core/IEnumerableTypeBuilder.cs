/*
 * Turns names and operations into service type names, file names and operation names under
 * GeneratorOptions, and builds CodeSettings from a set of operations.
 */
#nullable enable
namespace Codegen.Core;

internal interface IEnumerableTypeBuilder
{
    string ServiceTypeName(string name, global::Codegen.Core.GeneratorOptions options);
    string ServiceFileName(string name, global::Codegen.Core.GeneratorOptions options);
    string OperationName(global::Codegen.Core.IOperation operation, global::Codegen.Core.GeneratorOptions options);
    global::Abstractions.CodeSettings BuildServiceDefinition(global::System.Collections.Generic.IEnumerable<global::Codegen.Core.IOperation> operations);
}
