/*
 * Lists four output format choices, numbered 0 to 3.
 */
namespace Codegen.Core;

internal enum OutputFormat
{
    Default = 0,
    Compact = 1,
    Expanded = 2,
    Minified = 3,
}
