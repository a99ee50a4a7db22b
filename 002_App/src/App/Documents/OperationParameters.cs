/*
 * Groups parameter definitions with aliases and a route; both lists start empty, so HasEntries and
 * IsEmpty are always opposites.
 */
using System.Collections.Generic;

namespace App.Documents;

internal class OperationParameters
{
    public List<ParameterDefinition> Entries { get; set; } = new();
    public List<string> Aliases { get; set; } = new();
    public string Route { get; set; } = string.Empty;

    public bool HasEntries => Entries.Count > 0;

    public bool IsEmpty => Entries.Count == 0;
}
