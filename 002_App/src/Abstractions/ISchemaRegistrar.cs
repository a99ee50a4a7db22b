/*
 * Declares RegisterSchemas, which takes one schema definition and returns nothing.
 */
#nullable enable
namespace Abstractions;

internal interface ISchemaRegistrar
{
    void RegisterSchemas(global::App.Reflection.Proxies.SchemaDefinition definition);
}
