/*
 * Declares GenerateAliasTypes, which returns one resolver source for a definition and a list of
 * path entries.
 */
#nullable enable
namespace Abstractions;

internal interface IServiceMethodBuilder
{
    global::App.Reflection.Proxies.IResolverSource GenerateAliasTypes(global::App.Reflection.Proxies.SchemaDefinition definition, global::System.Collections.Generic.List<global::App.Documents.PathEntry> entries);
}
