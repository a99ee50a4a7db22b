/*
 * Returns a return-type name, as a string, for one operation.
 */
#nullable enable
namespace Codegen.Core;

internal interface IIdentifierNamer
{
    string ResolveReturnType(global::Codegen.Core.IOperation operation);
}
