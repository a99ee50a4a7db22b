/*
 * Pairs a CanHandle test on a Section with a write method that also receives shared type, union,
 * alias and model maps and an import set.
 */
#nullable enable
namespace Abstractions;

internal interface IAliasUnionWriter
{
    bool CanHandle(global::App.Documents.Section section);
    /// <summary>
    /// These collections are passed by reference, so anything an implementation adds to them is
    /// seen by the caller.
    /// </summary>
    void WriteExpandableProperty(global::App.Reflection.Proxies.IParameterRuleBuilder rules, string name, global::App.Documents.Section section, global::System.Collections.Generic.IDictionary<string, global::App.Reflection.Proxies.IMetadataBag> types, global::System.Collections.Generic.IDictionary<string, (string TypeName, global::App.Reflection.Proxies.IResolverSource File)> unionTypes, global::System.Collections.Generic.IDictionary<string, (string TypeName, global::App.Reflection.Proxies.IResolverSource File)> aliasTypes, global::System.Collections.Generic.IDictionary<string, global::App.Reflection.Proxies.IMetadataBag> models, global::System.Collections.Generic.HashSet<string> imports);
}
