/*
 * Walks every path and operation of an OpenAPI document to find inline header schemas under the
 * encoding section of multipart or form-urlencoded request bodies, and passes each one to the
 * schema writer's DispatchExtraction with a JSON-pointer-style path. ProcessDocument,
 * ProcessRequestBody and ProcessEncoding each add one level to that path as they descend, so each
 * schema is keyed by where it sits in the document. Request bodies and headers given as references
 * are skipped.
 */
using System;
using App.Documents;
using Codegen.Core;
using Microsoft.OpenApi.Models;

namespace Codegen.Angular;

internal class DocumentSchemaWalker : IDocumentExporter
{
    readonly ISchemaWriter schemaTransformer;
    readonly ISchemaRegistry schemaManager;

    public DocumentSchemaWalker(ISchemaWriter schemaTransformer, ISchemaRegistry schemaManager)
    {
        this.schemaTransformer = schemaTransformer;
        this.schemaManager = schemaManager;
    }

    public void Process(OpenApiDocument openApiDocument)
    {
        this.ProcessDocument(openApiDocument);
    }

    void ProcessDocument(OpenApiDocument openApiDocument)
    {
        if (openApiDocument.Paths != null)
        {
            foreach (var path in openApiDocument.Paths)
            {
                var pathKey = path.Key;
                var pathItem = path.Value;

                if (pathItem.Operations != null)
                {
                    foreach (var operation in pathItem.Operations)
                    {
                        var operationType = operation.Key;
                        var openApiOperation = operation.Value;

                        // Only inline request bodies with content are walked; a body given as a
                        // reference is left out here.
                        if (openApiOperation.RequestBody?.Content != null && openApiOperation.RequestBody.Reference == null)
                        {
                            // Slashes become ~1 so the path key stays one pointer segment; for
                            // example path /pets/{id} with a POST gives
                            // #/paths/~1pets~1{id}/post/requestBody.
                            var escapedPath = pathKey.Replace("/", "~1");
                            var method = operationType.ToString().ToLower();
                            var requestBodyPath = $"#/paths/{escapedPath}/{method}/requestBody";

                            ProcessRequestBody(openApiOperation.RequestBody, requestBodyPath);
                        }
                    }
                }
            }
        }
    }

    void ProcessRequestBody(OpenApiRequestBody requestBody, string requestBodyPath)
    {
        foreach (var mediaType in requestBody.Content)
        {
            var contentType = mediaType.Key;
            var mediaTypeSchema = mediaType.Value;

            if (IsMultipartOrFormUrlEncoded(contentType) && mediaTypeSchema.Encoding != null)
            {
                var escapedContentType = contentType.Replace("/", "~1");
                var contentPath = $"{requestBodyPath}/content/{escapedContentType}";

                foreach (var encoding in mediaTypeSchema.Encoding)
                {
                    var propertyName = encoding.Key;
                    var encodingValue = encoding.Value;
                    var encodingPath = $"{contentPath}/encoding/{propertyName}";

                    ProcessEncoding(encodingValue, encodingPath);
                }
            }
        }
    }

    void ProcessEncoding(OpenApiEncoding encoding, string encodingPath)
    {
        if (encoding.Headers != null)
        {
            foreach (var header in encoding.Headers)
            {
                var headerName = header.Key;
                var headerValue = header.Value;

                // Headers given as a reference, or with no schema, lead to no extraction call.
                if (headerValue.Reference == null && headerValue.Schema != null)
                {
                    var headerSchemaPath = $"{encodingPath}/headers/{headerName}/schema";
                    schemaTransformer.DispatchExtraction(headerSchemaPath, headerValue.Schema);
                }
            }
        }
    }

    /// <summary>
    /// Matches case-insensitively, so Multipart/Form-Data counts while text/plain does not.
    /// </summary>
    static bool IsMultipartOrFormUrlEncoded(string contentType)
    {
        return contentType.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase) ||
               contentType.Equals("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase);
    }
}
