/*
 * Converts a TFirst and TSecond pair to operations; CanConvert checks only the first value.
 */
#nullable enable
namespace Codegen.Core;

internal interface IPairConverter<TFirst, TSecond>
{
    global::System.Collections.Generic.IEnumerable<global::Codegen.Core.IOperation> Convert(TFirst first, TSecond second);
    bool CanConvert(TFirst first);
    string Name { get; }
}
