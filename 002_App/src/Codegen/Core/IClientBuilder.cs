/*
 * Builds an ApiDescription from a schema registry and a list of operation contexts.
 */
namespace Codegen.Core;

internal interface IClientBuilder
{
    global::App.Documents.ApiDescription CollectSchemas(global::App.Documents.ISchemaRegistry registry, global::System.Collections.Generic.List<global::App.OpenApi.OperationContext> operations);
}
