/*
 * Pairs a CanHandle test on a Section with WriteUnionProperty, which receives shared type, union
 * and model maps and an import set.
 */
#nullable enable
namespace Abstractions;

internal interface IUnionFileWriter
{
    bool CanHandle(global::App.Documents.Section section);
    /// <summary>
    /// The collections are passed by reference, so additions stay visible to the caller.
    /// </summary>
    void WriteUnionProperty(global::App.Reflection.Proxies.IParameterRuleBuilder rules, string name, global::App.Documents.Section section, global::System.Collections.Generic.IDictionary<string, global::App.Reflection.Proxies.IMetadataBag> types, global::System.Collections.Generic.IDictionary<string, (string TypeName, global::App.Reflection.Proxies.IResolverSource File)> unionTypes, global::System.Collections.Generic.IDictionary<string, global::App.Reflection.Proxies.IMetadataBag> models, global::System.Collections.Generic.HashSet<string> imports);
}
