/*
 * Declares EmitSchemas over a definition and path entries; its options argument is optional and
 * defaults to null.
 */
#nullable enable
namespace Abstractions;

internal interface IAngularServiceWriter
{
    void EmitSchemas(global::App.Reflection.Proxies.SchemaDefinition definition, global::System.Collections.Generic.List<global::App.Documents.PathEntry> entries, global::Codegen.Core.GeneratorOptions? angularOptions = null);
}
