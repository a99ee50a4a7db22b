/*
 * Creates generic types and implementations; inputs use App.Reflection.Proxies.SchemaDefinition,
 * but results use the similarly named Builders.Properties types.
 */
#nullable enable
namespace Abstractions;

internal interface IServiceBuilder
{
    /// <summary>
    /// typeParameters is a string array, and constraints maps strings to strings and defaults to
    /// null.
    /// </summary>
    global::Builders.Properties.SchemaDefinition CreateGenericType(global::App.Reflection.Proxies.SchemaDefinition definition, string name, string[] typeParameters, global::System.Collections.Generic.Dictionary<string, string>? constraints = null);
    global::Builders.Properties.SchemaDefinition CreateGenericTypeWithBuilder(global::App.Reflection.Proxies.SchemaDefinition definition, string name, global::System.Action<global::App.Documents.ISchemaNode> configure);
    /// <summary>
    /// genericType has the type the two Create methods above return, so their output can be passed
    /// in here.
    /// </summary>
    global::Builders.Properties.ResolvedDefinition CreateGenericImplementation(global::App.Reflection.Proxies.SchemaDefinition definition, global::Builders.Properties.SchemaDefinition genericType, string name, global::System.Collections.Generic.IEnumerable<global::App.Reflection.Proxies.IMetadataBag> typeArguments, global::System.Collections.Generic.Dictionary<global::App.Documents.PathEntry, global::App.Reflection.Proxies.IMetadataBag> types, global::App.Documents.PathEntry entry);
}
