/*
 * Walks an OpenAPI document and hands each inline header schema to the name-resolution writer,
 * together with a pointer-style key that says where the schema was found. Collect visits component
 * headers first, then the response headers of every operation on every path, so dispatch follows
 * that order. Headers and responses that are references are skipped, so only schemas written
 * inline are dispatched.
 */
using App.Documents;
using Codegen.Core;
using Microsoft.OpenApi.Models;

namespace Codegen.Angular
{
    /// <summary>
    /// Context for extracting inline schemas from document locations that might contain object types.
    /// Handles component headers and the response headers of operations.
    /// </summary>
    class HeaderSchemaCollector : IDocumentValidator
    {
        /// <summary>
        /// Each header schema found is passed to this writer's DispatchExtraction.
        /// </summary>
        readonly ISchemaWriter _nameResolutionContext;
        readonly ISchemaRegistry _schemaMappingContext;

        public HeaderSchemaCollector(ISchemaWriter InputNameResolutionContext, ISchemaRegistry InputSchemaMappingContext)
        {
            _nameResolutionContext = InputNameResolutionContext;
            _schemaMappingContext = InputSchemaMappingContext;
        }

        public void Collect(OpenApiDocument InputDocument)
        {
            ExtractFromHeaders(InputDocument);
            ExtractFromPaths(InputDocument);
        }

        void ExtractFromHeaders(OpenApiDocument InputDocument)
        {
            // A document without components, or without component headers, dispatches nothing from
            // this part.
            if (InputDocument.Components?.Headers == null)
                return;

            // Extract from component headers
            foreach (var header in InputDocument.Components.Headers)
            {
                var openApiHeader = header.Value;
                // The null-conditional checks also skip null header entries.
                if (openApiHeader?.Reference == null && // Don't extract references
                    openApiHeader?.Schema != null)
                {
                    // For a header named X-Rate this gives "#/components/headers/X-Rate/schema".
                    var headerSchemaKey = $"#/components/headers/{header.Key}/schema";
                    _nameResolutionContext.DispatchExtraction(headerSchemaKey, openApiHeader.Schema);
                }
            }
        }

        void ExtractFromPaths(OpenApiDocument InputDocument)
        {
            // A document without paths dispatches no response header schemas.
            if (InputDocument.Paths == null)
                return;

            foreach (var path in InputDocument.Paths)
            {
                string InputPath = path.Key;
                OpenApiPathItem pathItem = path.Value;
                if (pathItem.Operations != null)
                {
                    foreach (var operation in pathItem.Operations)
                    {
                        OperationType InputOperationType = operation.Key;
                        OpenApiOperation openApiOperation = operation.Value;


                        // Extract from response headers
                        if (openApiOperation.Responses != null)
                        {
                            foreach (var response in openApiOperation.Responses)
                            {
                                string InputResponseCode = response.Key;
                                OpenApiResponse openApiResponse = response.Value;
                                // Referenced responses are skipped, so their headers are read only
                                // from the inline response definitions.
                                if (openApiResponse != null &&
                                    openApiResponse.Reference == null &&
                                    openApiResponse.Headers != null)
                                {
                                    foreach (var header in openApiResponse.Headers)
                                    {
                                        var InputHeaderName = header.Key;
                                        OpenApiHeader InputOpenApiHeader = header.Value;
                                        if (InputOpenApiHeader != null &&
                                            InputOpenApiHeader.Reference == null &&
                                            InputOpenApiHeader.Schema != null)
                                        {
                                            // Generate unique schema key for response header
                                            var EscapedPath =
                                                InputPath
                                                .Replace("/", "~1");
                                            // The operation enum name is lower-cased, so
                                            // OperationType.Get becomes "get".
                                            var HttpMethod = InputOperationType.ToString().ToLower();
                                            // For path "/users/{id}", GET, response "200" and
                                            // header "X-Total" the key is
                                            // "#/paths/~1users~1{id}/get/responses/200/headers/X-Total/schema";
                                            // only "/" is escaped.
                                            string InputHeaderSchemaKey = $"#/paths/{EscapedPath}/{HttpMethod}/responses/{InputResponseCode}/headers/{InputHeaderName}/schema";

                                            _nameResolutionContext.DispatchExtraction(InputHeaderSchemaKey, InputOpenApiHeader.Schema);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
