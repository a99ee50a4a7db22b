/*
 * Names inline response body schemas and hands them to the schema writer for extraction.
 * ExtractDocument walks operation responses under paths first, then reusable component responses.
 * A derived title is claimed only when the registry lookup fails, so that order gives path
 * responses first pick of any title both could produce. For each media type, $ref schemas, plain
 * primitives and arrays of references or primitives stay inline; the rest are dispatched under
 * their own title, a title derived from their location, or else their JSON pointer. The registry
 * is only read here; the writer does all registration.
 */
namespace Codegen.Angular
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using App.Documents;
    using Codegen.Core;
    using Microsoft.OpenApi.Models;

    /// <summary>
    /// Schema Title Processor handles automatic schema title generation for response schemas
    /// </summary>
    internal class ResponseSchemaExtractor : IDocumentLoader
    {
        private readonly ISchemaWriter schemaWriter;
        private readonly ISchemaRegistry schemaRegistry;
        /// <summary>
        /// Supplies the identifier and PascalCase conversions used when deriving titles from paths,
        /// methods and component names.
        /// </summary>
        private readonly IReferenceNamer namingService;

        public ResponseSchemaExtractor(ISchemaWriter schemaWriter, ISchemaRegistry schemaRegistry, IReferenceNamer namingService)
        {
            this.schemaWriter = schemaWriter;
            this.schemaRegistry = schemaRegistry;
            this.namingService = namingService;
        }

        /// <summary>
        /// Processes the OpenAPI document to ensure proper schema titles
        /// This is the main orchestration method that coordinates all schema processing
        /// </summary>
        /// <param name="document">The OpenAPI document</param>
        public void ExtractDocument(OpenApiDocument document)
        {
            // Path responses run first so that they claim derived titles before component
            // responses are looked at.
            this.ProcessPathResponses(document);
            this.ProcessComponentResponses(document);
        }

        private void ProcessPathResponses(OpenApiDocument document)
        {
            if (document.Paths != null)
            {
                foreach (var path in document.Paths)
                {
                    var pathKey = path.Key;
                    var pathItem = path.Value;

                    if (pathItem.Operations != null)
                    {
                        foreach (var operation in pathItem.Operations)
                        {
                            var operationType = operation.Key;
                            var operationObj = operation.Value;

                            if (operationObj.Responses != null)
                            {
                                foreach (var response in operationObj.Responses)
                                {
                                    var statusCode = response.Key;
                                    var responseObj = response.Value;

                                    // A response given as $ref is skipped here, so only inline
                                    // responses produce path pointers.
                                    if (responseObj != null && responseObj.Reference == null)
                                    {
                                        // Slashes are escaped as "~1" as in JSON Pointer, so path
                                        // "/pets/{id}" with a GET and status 200 gives
                                        // "#/paths/~1pets~1{id}/get/responses/200"; the escaping
                                        // also keeps the split on '/' in ResolveSourceTitle
                                        // aligned.
                                        var encodedPath = pathKey.Replace("/", "~1");
                                        var encodedOperationType = operationType.ToString().ToLower();

                                        var reference = "#/paths/" + encodedPath + "/" + encodedOperationType + "/responses/" + statusCode;

                                        this.ProcessResponseContent(responseObj, reference);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private void ProcessComponentResponses(OpenApiDocument document)
        {
            if (document.Components?.Responses != null)
            {
                foreach (var response in document.Components.Responses)
                {
                    var responseObj = response.Value;
                    // Unlike path responses, component responses are processed with no $ref check,
                    // under "#/components/responses/{key}".
                    var reference = "#/components/responses/" + response.Key;

                    this.ProcessResponseContent(responseObj, reference);
                }
            }
        }

        private void ProcessResponseContent(OpenApiResponse responseObj, string reference)
        {
            if (responseObj.Content != null)
            {
                foreach (var mediaType in responseObj.Content)
                {
                    var mediaTypeKey = mediaType.Key;
                    var mediaTypeObj = mediaType.Value;

                    // Stays inline: any $ref, a plain primitive, or an array whose items are a
                    // $ref or a plain primitive; everything else needs a named type.
                    if (mediaTypeObj.Schema != null &&
                        mediaTypeObj.Schema.Reference == null &&
                        !this.IsInlineablePrimitive(mediaTypeObj.Schema) &&
                        !this.IsInlineableArray(mediaTypeObj.Schema))
                    {
                        if (!string.IsNullOrEmpty(mediaTypeObj.Schema.Title))
                        {
                            try
                            {
                                // An existing title is used as the registry key; when Find throws
                                // KeyNotFoundException the schema is dispatched under that title,
                                // and when it succeeds nothing is registered again, so the first
                                // schema to use a title keeps it.
                                this.schemaRegistry.Find(mediaTypeObj.Schema.Title);
                            }
                            catch (KeyNotFoundException)
                            {
                                this.schemaWriter.DispatchExtraction(
                                   mediaTypeObj.Schema.Title,
                                   mediaTypeObj.Schema);
                            }
                        }
                        else
                        {
                            var sourceTitle = this.ResolveSourceTitle(reference);
                            if (!string.IsNullOrEmpty(sourceTitle))
                            {
                                try
                                {
                                    // The derived title is assigned only when no registry entry
                                    // holds it yet, and before dispatch, so the dispatched schema
                                    // already carries its name.
                                    this.schemaRegistry.Find(sourceTitle);
                                }
                                catch (KeyNotFoundException)
                                {
                                    mediaTypeObj.Schema.Title = sourceTitle;
                                    this.schemaWriter.DispatchExtraction(
                                       sourceTitle,
                                       mediaTypeObj.Schema);
                                }
                            }

                            // After a successful claim Title equals sourceTitle and this step is
                            // skipped, so each schema is dispatched once.
                            if (string.IsNullOrEmpty(sourceTitle) || mediaTypeObj.Schema.Title != sourceTitle)
                            {
                                // Without a derivable title, or when another schema holds it, the
                                // schema is registered under its full pointer, e.g.
                                // ".../responses/200/content/application~1json/schema".
                                var encodedMediaType = mediaTypeKey.Replace("/", "~1");
                                var mediaTypeReference = reference + "/content/" + encodedMediaType + "/schema";
                                this.schemaWriter.DispatchExtraction(
                                   mediaTypeReference,
                                   mediaTypeObj.Schema);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Determines if a response schema is inlineable (primitive type)
        /// </summary>
        /// <param name="schema">The schema to check</param>
        /// <returns>True if the schema is inlineable</returns>
        private bool IsInlineablePrimitive(OpenApiSchema schema)
        {
            // Check if it's a primitive type that doesn't need a title
            if (!string.IsNullOrEmpty(schema.Type))
            {
                // The check looks at Type, so a string with a format such as date-time still stays
                // inline, while an enum, properties or any composition keyword turns it into a
                // named schema.
                var primitiveTypes = new[] { "string", "number", "integer", "boolean" };
                if (primitiveTypes.Contains(schema.Type))
                {
                    // Check if it has no complex structure (no enum, properties or composition)
                    if ((schema.Enum == null || schema.Enum.Count == 0) &&
                        (schema.Properties == null || schema.Properties.Count == 0) &&
                        (schema.AllOf == null || schema.AllOf.Count == 0) &&
                        (schema.OneOf == null || schema.OneOf.Count == 0) &&
                        (schema.AnyOf == null || schema.AnyOf.Count == 0))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Determines if a response schema is an array containing inlineable items
        /// </summary>
        /// <param name="schema">The schema to check</param>
        /// <returns>True if the schema is an array with inlineable items</returns>
        private bool IsInlineableArray(OpenApiSchema schema)
        {
            // An array of inline objects does not qualify here, so it is extracted as a whole.
            if (schema.Type == "array" && schema.Items != null)
            {
                // Check if items are inlineable (either references or primitive types)
                if (schema.Items.Reference != null)
                {
                    return true; // References are always inlineable in arrays
                }

                if (this.IsInlineablePrimitive(schema.Items))
                {
                    return true; // Primitive arrays are inlineable
                }
            }

            return false;
        }

        /// <summary>
        /// Resolves the schema title from a source reference
        /// </summary>
        private string ResolveSourceTitle(string referencePath)
        {
            if (string.IsNullOrEmpty(referencePath))
            {
                return null;
            }

            // Splitting "#/components/responses/NotFound" gives four parts; a path pointer such as
            // "#/paths/~1pets~1{id}/get/responses/200" gives six: "#", "paths", the escaped path,
            // the method, "responses" and the status.
            var refParts = referencePath.Split('/');

            // Handle component response references: #/components/responses/{responseId}
            if (refParts.Length >= 4 && refParts[1] == "components" && refParts[2] == "responses")
            {
                var responseId = refParts[3];
                // Component responses are named from their key alone, with no status suffix.
                return this.namingService.ToIdentifier(responseId);
            }

            // Handle path response references: #/paths/{path}/{method}/responses/{statusCode}
            if (refParts.Length < 6)
            {
                // Shorter pointers match neither shape and yield no title, so the caller falls
                // back to the full pointer.
                return null;
            }

            var pathPart = refParts[2];
            var methodPart = refParts[3];
            var statusCode = refParts.Length > 5 ? refParts[5] : "";

            // Process path to extract meaningful parts - create segment for each
            var pathParts = Regex.Replace(pathPart.Replace("~1", "/"), @"\{[^}]+\}", "")
                .Split('/')
                .Where(p => !string.IsNullOrEmpty(p))
                .ToArray();

            // Path parameters are stripped before splitting, so "/pets/{id}" leaves only "pets"; a
            // path made only of parameters, such as "/{id}", leaves nothing and returns null.
            if (pathParts.Length == 0)
            {
                return null;
            }

            var pathSegment = string.Join("", pathParts.Select(this.ToPascalSegment));
            var actionPart = refParts.Length > 3 ? this.namingService.ToPascalCase(methodPart) : "";

            // Generate status code suffix
            var statusSuffix = this.GetStatusSuffix(statusCode);

            // Generate simplified title: {PathPart}{Method}{Status}
            var title = pathSegment + actionPart + statusSuffix;

            // For the example pointer, the pieces are the cased "pets" segment, the cased "get"
            // method and "SuccessResponse", joined and passed through ToIdentifier as one string.
            return this.namingService.ToIdentifier(title);
        }

        /// <summary>
        /// Get simplified status suffix for status codes
        /// </summary>
        private string GetStatusSuffix(string statusCode)
        {
            // Unlisted codes fall back on their first character: "206" and "2XX" give
            // "SuccessResponse", while "302", "4XX" and "default" give "ErrorResponse".
            return statusCode switch
            {
                "200" => "SuccessResponse",
                "201" => "CreatedResponse",
                "202" => "AcceptedResponse",
                "204" => "NoContentResponse",
                "400" => "BadRequestResponse",
                "401" => "UnauthorizedResponse",
                "403" => "ForbiddenResponse",
                "404" => "NotFoundResponse",
                "409" => "ConflictResponse",
                "500" => "ServerErrorResponse",
                _ => statusCode.StartsWith("2") ? "SuccessResponse" : "ErrorResponse"
            };
        }

        /// <summary>
        /// Applies the naming service's PascalCase to one path segment, as ResolveSourceTitle does
        /// for the method.
        /// </summary>
        private string ToPascalSegment(string newResponseId)
        {
            return this.namingService.ToPascalCase(newResponseId);
        }
    }
}
