#nullable enable
namespace Abstractions;

/// <summary>
/// Registers schemas into the definition.
/// </summary>
internal interface IStartable2
{
    void RegisterSchemas(global::App.Reflection.Proxies.SchemaDefinition definition);
}
