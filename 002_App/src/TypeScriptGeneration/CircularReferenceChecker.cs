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
    /// Each schema is tracked by its description. Primitives, enums and schemas with no description
    /// never count as a cycle. The visited set holds only the descriptions on the current path,
    /// so a description reached twice through different branches is not reported as circular.
    /// </summary>
    private bool IsCircular(PathEntry? schema, HashSet<string> visited)
    {
        if (schema == null)
            return false;

        if (schema.Info == SchemaKind.Primitive || schema.Info == SchemaKind.Enum)
            return false;

        if (string.IsNullOrEmpty(schema.Description))
            return false;

        if (!visited.Add(schema.Description))
            return true;

        if (schema.Extensions?.Rules != null)
        {
            foreach (var child in schema.Extensions.Rules)
            {
                if (IsCircular(child, visited))
                    return true;
            }
        }

        if (schema.Schema?.Condition != null && IsCircular(schema.Schema.Condition, visited))
            return true;

        if (schema.Items?.ElementType != null && IsCircular(schema.Items.ElementType, visited))
            return true;

        if (schema.Example?.Sections != null)
        {
            foreach (var section in schema.Example.Sections)
            {
                if (section.Value.OnEnter != null && IsCircular(section.Value.OnEnter, visited))
                    return true;
            }
        }

        visited.Remove(schema.Description);
        return false;
    }
}
