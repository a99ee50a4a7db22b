/*
 * Count is a method; CanApply and Apply take a SchemaContext.
 */
namespace Codegen.Core;

internal interface IPropertyCollection
{
    int Count();
    bool CanApply(global::Codegen.Core.SchemaContext context);
    void Apply(global::Codegen.Core.SchemaContext context);
}
