/*
 * Declares union-type generation plus two ResolveTypeName overloads, one for a ParameterDefinition
 * and one for a ValidationRule.
 */
#nullable enable
namespace Abstractions;

internal interface ITemplateRenderer
{
    /// <summary>
    /// options and file both default to null, so only the definition and entries are required.
    /// </summary>
    global::App.Reflection.Proxies.IResolverSource GenerateUnionType(global::App.Reflection.Proxies.SchemaDefinition definition, global::System.Collections.Generic.List<global::App.Documents.PathEntry> entries, global::Codegen.Core.GeneratorOptions? options = null, global::App.Reflection.Proxies.IResolverSource? file = null);
    string ResolveTypeName(global::App.Documents.ParameterDefinition parameter, global::System.Collections.Generic.Dictionary<string, object> context);
    string ResolveTypeName(global::App.Documents.ValidationRule rule, global::System.Collections.Generic.Dictionary<string, object> context);
}
