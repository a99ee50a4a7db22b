namespace Abstractions;

/// <summary>
/// Body is a member here, unlike in CompositionKind.
/// </summary>
internal enum ParamKind
{
    Path = 0,
    Query = 1,
    Header = 2,
    Cookie = 3,
    Body = 4,
    /// <summary>
    /// The helper types a batch needs; TypeScriptEmitter writes one helper per member present.
    /// </summary>
    UnionTypes = 5,
    Intersection = 6,
    DeepPartial = 7,
    RecursiveUnion = 8,
    Xor = 9,
    OneOf = 10,
}
