/*
 * Declares four generators, each taking a definition, generator options and a configure callback,
 * and handing its product back through an out parameter.
 */
#nullable enable
namespace Abstractions;

internal interface IFileWriter
{
    /// <summary>
    /// The result type differs per method: EmittedMethod here, EmittedClass for GenerateEnum,
    /// EmittedNode for GenerateClass and a resolver source for GenerateFile.
    /// </summary>
    void GenerateNamedType(global::App.Reflection.Proxies.SchemaDefinition definition, string name, global::Codegen.Core.GeneratorOptions options, global::System.Action<global::App.Documents.ExtractionSelector> configure, out global::App.OpenApi.EmittedMethod result);
    void GenerateEnum(global::App.Reflection.Proxies.SchemaDefinition definition, global::System.Type type, global::Codegen.Core.GeneratorOptions options, global::System.Action<global::App.Documents.IPrimitiveSchema> configure, out global::App.OpenApi.EmittedClass result);
    void GenerateClass(global::App.Reflection.Proxies.SchemaDefinition definition, global::System.Type type, global::Codegen.Core.GeneratorOptions options, global::System.Action<global::App.Documents.IOwnerSchema> configure, out global::App.OpenApi.EmittedNode result);
    /// <summary>
    /// Unlike the other three, takes both a name and a path, and its callback receives a
    /// DeclarationSet.
    /// </summary>
    void GenerateFile(global::App.Reflection.Proxies.SchemaDefinition definition, string name, string path, global::Codegen.Core.GeneratorOptions options, global::System.Action<global::App.Documents.DeclarationSet> configure, out global::App.Reflection.Proxies.IResolverSource file);
}
