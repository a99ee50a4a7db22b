/*
 * Holds a named type's name, description and resolved path entry.
 */
namespace App.Documents;

internal class NamedTypeInfo
{
    public string Name { get; set; }
    public string Description { get; set; }
    public PathEntry Type { get; set; }
}
