/*
 * Pairs a CanHandle test on a Section with a write method that receives shared maps, a dictionary
 * table and three string sets.
 */
#nullable enable
namespace Abstractions;

internal interface IFullFileWriter
{
    bool CanHandle(global::App.Documents.Section section);
    /// <summary>
    /// imports, usedNames and processed are passed by reference, so additions made in one call
    /// carry over to later calls that share the same sets.
    /// </summary>
    void WriteDictionaryProperty(global::App.Reflection.Proxies.IParameterRuleBuilder rules, string name, global::App.Documents.Section section, global::System.Collections.Generic.IDictionary<string, global::App.Reflection.Proxies.IMetadataBag> types, global::System.Collections.Generic.IDictionary<string, (string TypeName, global::App.Reflection.Proxies.IResolverSource File)> unionTypes, global::System.Collections.Generic.IDictionary<string, (string TypeName, global::App.Reflection.Proxies.IResolverSource File)> aliasTypes, global::Abstractions.IDictionaryTypeTable dictionaryTable, global::System.Collections.Generic.HashSet<string> imports, global::System.Collections.Generic.HashSet<string> usedNames, global::System.Collections.Generic.HashSet<string> processed);
}
