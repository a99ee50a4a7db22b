/*
 * WriteUnions takes a definition, entries and shared type, union and model maps, returns one
 * resolver source, and its options default to null.
 */
#nullable enable
namespace Abstractions;

internal interface IUnionWriter
{
    global::App.Reflection.Proxies.IResolverSource WriteUnions(global::App.Reflection.Proxies.SchemaDefinition definition, global::System.Collections.Generic.List<global::App.Documents.PathEntry> entries, global::System.Collections.Generic.IDictionary<string, global::App.Reflection.Proxies.IMetadataBag> types, global::System.Collections.Generic.IDictionary<string, (string TypeName, global::App.Reflection.Proxies.IResolverSource File)> unionTypes, global::System.Collections.Generic.IDictionary<string, global::App.Reflection.Proxies.IMetadataBag> models, global::Codegen.Core.GeneratorOptions? options = null);
}
