#nullable enable
namespace Abstractions;

internal interface IModelFileWriter
{
    /// <summary>
    /// Emits the generic wrapper interface for a single parameter group.
    /// </summary>
    void EmitGroupInterface(global::App.Reflection.Proxies.SchemaDefinition definition, global::App.Documents.PathEntry entry, global::Abstractions.ParameterGroupFinder.ParameterGroup group, global::Codegen.Core.GeneratorOptions options);
}
