/*
 * Pairs a CanHandle test on a Section with WriteProperty, which writes that section into a rule
 * builder under a name.
 */
#nullable enable
namespace Abstractions;

internal interface IAliasFileWriter
{
    bool CanHandle(global::App.Documents.Section section);
    void WriteProperty(global::App.Reflection.Proxies.IParameterRuleBuilder rules, string name, global::App.Documents.Section section);
}
