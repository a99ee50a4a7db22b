/*
 * Declares Remove, which takes one IParameter and returns nothing.
 */
#nullable enable
namespace Codegen.Core;

internal interface IPropertyRemover
{
    void Remove(global::Codegen.Core.IParameter parameter);
}
