/*
 * Lists four import styles, then four values named for return-or-throw behaviours.
 */
namespace Codegen.Core;

internal enum ImportMode
{
    Relative = 0,
    Absolute = 1,
    Alias = 2,
    Barrel = 3,
    ReturnNull = 4,
    ReturnEmptyObject = 5,
    ReturnDefaultValue = 6,
    Throw = 7,
}
