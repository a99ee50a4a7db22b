using System;
using System.Collections.Generic;
using App.Contracts;
using App.Sync;

namespace App.Reflection.Proxies;

/// <summary>
/// Represents a rule that selects types by predicate, name or namespace.
/// </summary>
internal class TypeRule
{
    /// <summary>
    /// Gets or sets the predicate used to determine which types the rule applies to.
    /// </summary>
    public Func<Type, bool> Predicate { get; set; }

    /// <summary>
    /// Gets or sets the type name patterns.
    /// </summary>
    public List<NamedEntry> TypeNamePatterns { get; set; } = [];

    /// <summary>
    /// Gets or sets the type name mappings.
    /// </summary>
    public List<PathEntry> TypeMappings { get; set; } = [];

    /// <summary>
    /// Gets or sets the namespace patterns.
    /// </summary>
    public List<NamedEntry> NamespacePatterns { get; set; } = [];

    /// <summary>
    /// Gets or sets the namespace mappings.
    /// </summary>
    public List<PathEntry> NamespaceMappings { get; set; } = [];

    /// <summary>
    /// Gets or sets the additional predicates.
    /// </summary>
    public List<Func<Type, bool>> Predicates { get; set; } = [];
}
