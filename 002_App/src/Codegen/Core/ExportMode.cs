/*
 * Lists four export styles, then Return4xx_Null_5xx_Throw as value 4.
 */
namespace Codegen.Core;

internal enum ExportMode
{
    None = 0,
    Named = 1,
    Default = 2,
    Barrel = 3,
    Return4xx_Null_5xx_Throw = 4,
}
