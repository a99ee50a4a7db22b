using System.Collections.Generic;

namespace Abstractions;

/// <summary>
/// Detected union types together with the kinds of helper types to emit.
/// </summary>
internal class ExtractionBatch
{
    public List<TypeNode> Entries { get; } = new List<TypeNode>();

    /// <summary>
    /// Before helper emission, the generator removes ParamKind.UnionTypes from this set.
    /// </summary>
    public HashSet<ParamKind> Modifiers { get; } = new HashSet<ParamKind>();
}
