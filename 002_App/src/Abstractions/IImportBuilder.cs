/*
 * Builds an IServiceSource from a schema definition and a single PathEntry.
 */
#nullable enable
namespace Abstractions;

internal interface IImportBuilder
{
    global::App.Reflection.Proxies.IServiceSource BuildSchema(global::App.Reflection.Proxies.SchemaDefinition definition, global::App.Documents.PathEntry entry);
}
