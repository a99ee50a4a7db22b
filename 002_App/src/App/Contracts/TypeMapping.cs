/*
 * Holds one mapped type: the source metadata it came from, its members, child mappings, tags, and
 * naming values such as Name, Label, Alias, Prefix and Suffix.
 */
using System.Collections.Generic;
using App.Reflection.Proxies;

namespace App.Contracts
{
 internal class TypeMapping
 {
  public List<ElementMetadata> Members = new List<ElementMetadata>();

  public TypeMapping(List<TypeMetadata> sources)
  {
   Sources = sources;
  }

  public List<TypeMapping> Children { get; set; } = new List<TypeMapping>();
  public List<string> Tags { get; set; } = new List<string>();
  public string Name { get; set; }
  public OutputCasing? Kind { get; set; }
  public List<TypeMetadata> Sources { get; }
  public string Label { get; set; }
  public string Alias { get; set; }
  public string Prefix { get; set; }
  public string Suffix { get; set; }
  /// <summary>
  /// False when Alias is null or the empty string, and true for any other value.
  /// </summary>
  public bool HasAlias
  {
   get
   {
    return !string.IsNullOrEmpty(Alias);
   }
  }
 }
}
