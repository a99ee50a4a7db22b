using System.Collections.Generic;
using Abstractions;
using App.Documents;

namespace TypeScriptGeneration;

/// <summary>
/// Detects whether a schema refers back to itself through its nested schemas.
/// </summary>
internal class CircularReferenceChecker : IRequiredChecker
{
    public bool IsCircular(PathEntry schema)
    {
        return IsCircular(schema, new HashSet<string>());
    }

    /// <summary>
    /// Each schema is tracked by its full reference. Primitives, enums and schemas with no full reference
    /// never count as a cycle. The visited set holds only the full references on the current path,
    /// so a full reference reached twice through different branches is not reported as circular.
    /// </summary>
    private bool IsCircular(PathEntry? schema, HashSet<string> visited)
    {
        if (schema == null)
            return false;

        if (schema.Info == SchemaKind.Primitive || schema.Info == SchemaKind.Enum)
            return false;

        if (string.IsNullOrEmpty(schema.FullReference))
            return false;

        if (!visited.Add(schema.FullReference))
            return true;

        if (schema.UnionInfo?.MemberTypes != null)
        {
            foreach (var child in schema.UnionInfo.MemberTypes)
            {
                if (IsCircular(child, visited))
                    return true;
            }
        }

        if (schema.ArrayInfo?.Condition != null && IsCircular(schema.ArrayInfo.Condition, visited))
            return true;

        if (schema.DictionaryInfo?.ValueType != null && IsCircular(schema.DictionaryInfo.ValueType, visited))
            return true;

        if (schema.ObjectInfo?.Sections != null)
        {
            foreach (var section in schema.ObjectInfo.Sections)
            {
                if (section.Value.ResolvedType != null && IsCircular(section.Value.ResolvedType, visited))
                    return true;
            }
        }

        visited.Remove(schema.FullReference);
        return false;
    }
}
