/*
 * A named type list that can also carry replacement entries, and derives its Types and Definitions
 * from those entries when it is built from them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Contracts;
using App.Reflection.Proxies;

namespace App.Sync
{
 internal class ScriptTypeList : ElementMetadata
 {
  public List<IReplacement> Items { get; set; } = new List<IReplacement>();
  public List<IServiceSource> Definitions { get; set; } = new List<IServiceSource>();
  /// <summary>
  /// Reflects only Items, so a list built from plain types reports false even when Types is not
  /// empty.
  /// </summary>
  public bool HasEntries
  {
   get
   {
    return Items.Any();
   }
  }

  public ScriptTypeList()
  {
  }

  public ScriptTypeList(string name, IEnumerable<Type> types = null) : base(name, types)
  {
  }

  /// <summary>
  /// A null sequence gives empty Items, Types and Definitions. Types takes every entry's Type,
  /// while Definitions skips null ones, so with three entries and one null Definition the lists
  /// hold 3 and 2 items.
  /// </summary>
  public ScriptTypeList(string name, IEnumerable<IReplacement> replacements)
  {
   Name = name;
   Items = replacements?.ToList() ?? new List<IReplacement>();
   Types = Items.Select(replacement => replacement.Type).ToList();
   Definitions = Items
    .Where(replacement => replacement.Definition != null)
    .Select(replacement => replacement.Definition)
    .ToList();
  }

  /// <summary>
  /// Appends the types after those already in Types; entries already there are kept.
  /// </summary>
  public void AddTypes(IEnumerable<Type> types)
  {
   Types.AddRange(types);
  }
 }
}
