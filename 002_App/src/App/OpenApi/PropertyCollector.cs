/*
 * Keeps, in insertion order, the properties gathered for one constructor. Add does not check for
 * duplicates, while Contains matches by name only, so same-named properties of different types
 * count as present.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using App.Reflection.Proxies;

namespace App.OpenApi;

/// <summary>
/// Implementation of IPropertyCollection that maintains a list of imported properties.
/// </summary>
internal class PropertyCollector : IPropertyCollection
{
    private readonly List<PropertyInfo> importedProperties = [];

    public void Add(PropertyInfo property) => importedProperties.Add(property);
    public bool Contains(PropertyInfo prop) => importedProperties.Any(p => p.Name == prop.Name);
    public void Clear() => importedProperties.Clear();
    public IEnumerable<PropertyInfo> Properties => importedProperties;
}
