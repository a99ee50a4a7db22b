/*
 * The Codegen.Core IStartable; its one method registers primitive schemas.
 */
namespace Codegen.Core;

internal interface IStartable
{
    void RegisterPrimitiveSchemas();
}
