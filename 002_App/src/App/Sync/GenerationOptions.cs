/*
 * Carries every setting of one generation run as plain mutable properties. ProviderBootstrap takes
 * an instance in its constructor and passes it to its base class before the run starts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using App.Contracts;
using App.OpenApi;
using App.Reflection.Proxies;
using EvteNia.TypeScript.Options.Fluent;

namespace App.Sync
{
 /// <summary>
 /// Every list property except RequiredTypes starts as an empty list, so callers can add entries to
 /// them without first checking for null.
 /// </summary>
 internal class GenerationOptions : IEngineOptions
 {
  public SourceKind Host { get; set; }
  public bool IsEnabled { get; set; }
  public List<ModelBuilder> Handlers { get; set; } = new List<ModelBuilder>();
  /// <summary>
  /// Names has only a getter, so its entries can change but the list object cannot be replaced,
  /// unlike the other lists here.
  /// </summary>
  public List<string> Names { get; } = new List<string>();
  public Action<TypeMappingSet> MappingsCallback { get; set; }
  public LoadOrder Writer { get; set; }
  public List<TypeRule> Rules { get; set; } = new List<TypeRule>();
  public List<ScanOptions> Aliases { get; set; } = new List<ScanOptions>();
  public List<Type> Types { get; set; } = new List<Type>();
  public List<string> ExcludedTypeNames { get; set; } = new List<string>();
  /// <summary>
  /// The delegate properties have no initializer and stay null until they are assigned, so code
  /// that invokes them meets null whenever the caller left them unset.
  /// </summary>
  public Func<Type, bool> TypeFilter { get; set; }
  public Func<Type, ConstructorInfo> ConstructorSelector { get; set; }
  public string SourceFilePath { get; set; }
  public DirectoryInfo OutputDirectory { get; set; }
  /// <summary>
  /// Nullable, so a value that was never set stays distinct from an explicit false.
  /// </summary>
  public bool? ForceOverwrite { get; set; }
  public List<Assembly> Assemblies { get; set; } = new List<Assembly>();
  public Func<Type, bool> ExcludeFilter { get; set; }
  public Action<string> Logger { get; set; }
  public OutputCasing Format { get; set; }
  /// <summary>
  /// Has no initializer, unlike the other lists, so it is null until assigned and null stays a
  /// distinct state from an empty list.
  /// </summary>
  public List<Type> RequiredTypes { get; set; }
  public List<NamedEntry> Exports { get; set; } = new List<NamedEntry>();
  public List<PathEntry> Imports { get; set; } = new List<PathEntry>();
  public List<NamedEntry> NamespacePatterns { get; set; } = new List<NamedEntry>();
  public List<PathEntry> ExcludedImports { get; set; } = new List<PathEntry>();
  public List<PathEntry> Sources { get; set; } = new List<PathEntry>();
  public List<Func<Type, bool>> Filters { get; set; } = new List<Func<Type, bool>>();
  public bool Verbose { get; set; }
  public bool TypesBarrel { get; set; }
  public Func<Type, bool> IncludeFilter { get; set; }
  public MatchScope Formatter { get; set; }
  public List<Func<INamingContext, string>> NameRules { get; set; } = new List<Func<INamingContext, string>>();
  public List<Func<INamingContext, string>> TypeNameRules { get; set; } = new List<Func<INamingContext, string>>();
  public List<Func<INamingContext, string>> MemberNameRules { get; set; } = new List<Func<INamingContext, string>>();
 }
}
