/*
 * Finds inline schemas inside callback operations and hands each one to the schema writer along
 * with a JSON Pointer string that locates it in the document. Component callbacks are walked
 * first, then callbacks declared on operations under paths. Both routes go through
 * ProcessCallback, which walks each expression's operations.
 * ProcessOperationForWebhooksAndCallbacks then visits the parameter, request-body,
 * response-content and response-header schemas of each operation. Callbacks and schemas that carry
 * a Reference are not visited. Each level builds its pointer by appending segments to the path
 * passed down from the level above.
 */
using App.Documents;
using Codegen.Core;
using Microsoft.OpenApi.Models;
using Microsoft.OpenApi.Expressions;

namespace Codegen.Angular;

using System;
using Microsoft.OpenApi.Models;

/// <summary>
/// Callbacks processor implementation.
/// </summary>
internal class SchemaReferenceAssigner : IDocumentNormalizer
{
    private readonly ISchemaWriter _schemaProcessor;
    private readonly ISchemaRegistry _schemaManager;

    public SchemaReferenceAssigner(ISchemaWriter schemaProcessor, ISchemaRegistry schemaManager)
    {
        _schemaProcessor = schemaProcessor;
        _schemaManager = schemaManager;
    }

    /// <summary>
    /// The document is not checked for null, so a null argument fails at the first member access.
    /// The pipeline rejects null before it calls this method. Component callbacks are dispatched
    /// before path-level ones.
    /// </summary>
    public void ProcessDocument(OpenApiDocument document)
    {
        // Process component callbacks (defined in /components/callbacks)
        ProcessComponentCallbacks(document);

        // Process path-level callbacks (defined within operations)
        ProcessPathLevelCallbacks(document);
    }

    private void ProcessComponentCallbacks(OpenApiDocument document)
    {
        if (document.Components?.Callbacks != null)
        {
            foreach (var callbackKvp in document.Components.Callbacks)
            {
                var callbackName = callbackKvp.Key;
                var callback = callbackKvp.Value;

                // Callbacks that are references are skipped, so only inline callback definitions
                // lead to extractions.
                if (callback.Reference == null)
                {
                    var basePath = $"#/components/callbacks/{callbackName}";
                    ProcessCallback(callback, basePath);
                }
            }
        }
    }

    /// <summary>
    /// Null path maps, operation maps and callback maps are each skipped, so an operation without
    /// callbacks adds nothing.
    /// </summary>
    private void ProcessPathLevelCallbacks(OpenApiDocument document)
    {
        if (document.Paths != null)
        {
            foreach (var pathKvp in document.Paths)
            {
                var path = pathKvp.Key;
                var pathItem = pathKvp.Value;

                if (pathItem.Operations != null)
                {
                    foreach (var operationKvp in pathItem.Operations)
                    {
                        var method = operationKvp.Key;
                        var operation = operationKvp.Value;

                        if (operation.Callbacks != null)
                        {
                            foreach (var callbackKvp in operation.Callbacks)
                            {
                                var callbackName = callbackKvp.Key;
                                var callback = callbackKvp.Value;

                                if (callback.Reference == null)
                                {
                                    // Slashes in the path key are escaped as "~1", as JSON Pointer
                                    // requires. For example, path "/pets/{id}" with POST and
                                    // callback "onEvent" gives
                                    // "#/paths/~1pets~1{id}/post/callbacks/onEvent".
                                    var pathKey = path.Replace("/", "~1");
                                    var methodKey = method.ToString().ToLower();
                                    var basePath = $"#/paths/{pathKey}/{methodKey}/callbacks/{callbackName}";
                                    ProcessCallback(callback, basePath);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    private void ProcessCallback(OpenApiCallback callback, string callbackPath)
    {
        if (callback.PathItems != null)
        {
            // Each key here is a runtime expression, not a plain path.
            foreach (var pathItemKvp in callback.PathItems)
            {
                var expression = pathItemKvp.Key;
                var pathItem = pathItemKvp.Value;

                // The runtime expression's text becomes the next pointer segment with its slashes
                // escaped. For example, "{$request.body#/url}" becomes "{$request.body#~1url}".
                var expressionKey = expression.ToString().Replace("/", "~1");
                var basePath = $"{callbackPath}/{expressionKey}";

                if (pathItem.Operations != null)
                {
                    foreach (var operationKvp in pathItem.Operations)
                    {
                        var method = operationKvp.Key;
                        var operation = operationKvp.Value;

                        // OperationType names are lowercased to match the method keys used in
                        // OpenAPI path items, so Post becomes "post".
                        var methodKey = method.ToString().ToLower();
                        var operationPath = $"{basePath}/{methodKey}";

                        ProcessOperationForWebhooksAndCallbacks(operation, operationPath);
                    }
                }
            }
        }
    }

    private void ProcessOperationForWebhooksAndCallbacks(OpenApiOperation operation, string operationPath)
    {
        // Process parameters
        if (operation.Parameters != null)
        {
            // An index loop is used because the pointer addresses parameters by position. For
            // example, the third parameter's schema is at ".../parameters/2/schema".
            for (int i = 0; i < operation.Parameters.Count; i++)
            {
                var parameter = operation.Parameters[i];
                // Schemas that carry a Reference are skipped; only inline schemas reach
                // DispatchExtraction.
                if (parameter.Schema != null && parameter.Schema.Reference == null)
                {
                    var parameterPath = $"{operationPath}/parameters/{i}/schema";
                    _schemaProcessor.DispatchExtraction(parameterPath, parameter.Schema);
                }
            }
        }

        // Process request body
        if (operation.RequestBody?.Content != null)
        {
            foreach (var mediaTypeKvp in operation.RequestBody.Content)
            {
                var mediaType = mediaTypeKvp.Key;
                var content = mediaTypeKvp.Value;

                if (content.Schema != null && content.Schema.Reference == null)
                {
                    // Media types contain a slash, so "application/json" becomes
                    // "application~1json" in the pointer.
                    var mediaTypeKey = mediaType.Replace("/", "~1");
                    var schemaPath = $"{operationPath}/requestBody/content/{mediaTypeKey}/schema";
                    _schemaProcessor.DispatchExtraction(schemaPath, content.Schema);
                }
            }
        }

        // Process responses
        if (operation.Responses != null)
        {
            foreach (var responseKvp in operation.Responses)
            {
                var statusCode = responseKvp.Key;
                var response = responseKvp.Value;

                // Process response content
                if (response.Content != null)
                {
                    foreach (var mediaTypeKvp in response.Content)
                    {
                        var mediaType = mediaTypeKvp.Key;
                        var content = mediaTypeKvp.Value;

                        if (content.Schema != null && content.Schema.Reference == null)
                        {
                            var mediaTypeKey = mediaType.Replace("/", "~1");
                            // The status code key is inserted as given. For example, "200" yields
                            // ".../responses/200/content/application~1json/schema".
                            var schemaPath = $"{operationPath}/responses/{statusCode}/content/{mediaTypeKey}/schema";
                            _schemaProcessor.DispatchExtraction(schemaPath, content.Schema);
                        }
                    }
                }

                // Process response headers
                if (response.Headers != null)
                {
                    foreach (var headerKvp in response.Headers)
                    {
                        var headerName = headerKvp.Key;
                        var header = headerKvp.Value;

                        // Header schemas follow the same inline-only rule. Header names go into
                        // the pointer exactly as given.
                        if (header.Schema != null && header.Schema.Reference == null)
                        {
                            var schemaPath = $"{operationPath}/responses/{statusCode}/headers/{headerName}/schema";
                            _schemaProcessor.DispatchExtraction(schemaPath, header.Schema);
                        }
                    }
                }
            }
        }
    }
}
