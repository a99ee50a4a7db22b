/*
 * Writes import lines into an ISourceWriter: base imports with or without extras, one service
 * import, imports for a list of files, and option-driven imports.
 */
#nullable enable
namespace Codegen.Core;

internal interface IImportWriter
{
    void WriteBaseImports(global::App.Reflection.Proxies.ISourceWriter writer);
    void WriteServiceImport(global::App.Reflection.Proxies.ISourceWriter writer, string serviceName);
    void WriteImportList(global::App.Reflection.Proxies.ISourceWriter writer, global::System.Collections.Generic.IEnumerable<global::App.Reflection.Proxies.IResolverSource> files);
    /// <summary>
    /// additionalImports is nullable, so callers may pass null instead of an empty array.
    /// </summary>
    void WriteBaseImports(global::App.Reflection.Proxies.ISourceWriter writer, string[]? additionalImports);
    /// <summary>
    /// Writes imports driven by GeneratorOptions rather than by a list of files.
    /// </summary>
    void WriteImports(global::App.Reflection.Proxies.ISourceWriter writer, global::Codegen.Core.GeneratorOptions options);
}
