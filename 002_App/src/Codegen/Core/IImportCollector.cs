/*
 * Six void writers share an ISourceWriter and a ServiceConfig: service, constructor, operations, a
 * content check, one operation, and a footer.
 */
#nullable enable
namespace Codegen.Core;

internal interface IImportCollector
{
    void WriteService(global::App.Reflection.Proxies.ISourceWriter writer, global::Codegen.Core.ServiceConfig config);
    void WriteConstructor(global::App.Reflection.Proxies.ISourceWriter writer, global::Codegen.Core.ServiceConfig config);
    /// <summary>
    /// WriteOperations takes a sequence of operations, while WriteOperation takes only one.
    /// </summary>
    void WriteOperations(global::App.Reflection.Proxies.ISourceWriter writer, global::System.Collections.Generic.IEnumerable<global::Codegen.Core.IOperation> operations, global::Codegen.Core.ServiceConfig config);
    void ValidateContent(global::App.Reflection.Proxies.ISourceWriter writer, global::Codegen.Core.ServiceConfig config);
    void WriteOperation(global::App.Reflection.Proxies.ISourceWriter writer, global::Codegen.Core.IOperation operation, global::Codegen.Core.ServiceConfig config);
    void WriteFooter(global::App.Reflection.Proxies.ISourceWriter writer, global::Codegen.Core.ServiceConfig config);
}
