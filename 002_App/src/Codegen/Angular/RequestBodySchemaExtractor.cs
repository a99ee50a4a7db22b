namespace Codegen.Angular
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using App.Documents;
    using Codegen.Core;
    using Microsoft.OpenApi.Models;

    /// <summary>
    /// Request Body Schema Processor handles generation of explicit request body type names
    /// </summary>
    internal class RequestBodySchemaExtractor : IDocumentReader
    {
        private readonly ISchemaWriter schemaWriter;
        private readonly ISchemaRegistry schemaRegistry;

        public RequestBodySchemaExtractor(ISchemaWriter schemaWriter, ISchemaRegistry schemaRegistry)
        {
            this.schemaWriter = schemaWriter;
            this.schemaRegistry = schemaRegistry;
        }

        /// <summary>
        /// Processes the OpenAPI document to generate explicit request body type names
        /// This is the main orchestration method that coordinates all request body processing
        /// </summary>
        /// <param name="document">The OpenAPI document</param>
        public void ExtractDocumentRequestBodies(OpenApiDocument document)
        {
            this.ProcessPathRequestBodies(document);
            this.ProcessComponentRequestBodies(document);
        }

        private void ProcessPathRequestBodies(OpenApiDocument document)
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

                            // Request bodies given as $ref are skipped here, so only inline bodies
                            // get generated names.
                            if (operationObj.RequestBody != null &&
                                operationObj.RequestBody.Reference == null)
                            {
                                // "/" becomes "~1" as in JSON Pointer, so "/pets/{id}" becomes
                                // "~1pets~1{id}".
                                var encodedPath = pathKey.Replace("/", "~1");
                                var encodedOperationType = operationType.ToString().ToLower();

                                var reference = "#/paths/" + encodedPath + "/" + encodedOperationType + "/requestBody";

                                this.ProcessRequestBodyContent(operationObj.RequestBody.Content, reference);
                            }
                        }
                    }
                }
            }
        }

        private void ProcessComponentRequestBodies(OpenApiDocument document)
        {
            if (document.Components?.RequestBodies != null)
            {
                foreach (var requestBody in document.Components.RequestBodies)
                {
                    var requestBodyObj = requestBody.Value;

                    // Only process if it doesn't have a $ref reference
                    if (requestBodyObj.Reference == null)
                    {
                        var reference = "#/components/requestBodies/" + requestBody.Key;
                        this.ProcessRequestBodyContent(requestBodyObj.Content, reference);
                    }
                }
            }
        }

        private void ProcessRequestBodyContent(IDictionary<string, OpenApiMediaType> content, string reference)
        {
            if (content != null)
            {
                foreach (var mediaType in content)
                {
                    var mediaTypeKey = mediaType.Key;
                    var mediaTypeObj = mediaType.Value;

                    if (mediaTypeObj.Schema != null &&
                        !this.IsInlineablePrimitive(mediaTypeObj.Schema) &&
                        !this.IsInlineableArray(mediaTypeObj.Schema))
                    {
                        // An empty body schema is not registered, and any title it carries is
                        // cleared so it produces no named type.
                        if (this.IsEmptySchema(mediaTypeObj.Schema))
                        {
                            // For empty schemas, clear the title
                            mediaTypeObj.Schema.Title = null;
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(mediaTypeObj.Schema.Title))
                            {
                                try
                                {
                                    this.schemaRegistry.Find(mediaTypeObj.Schema.Title);
                                }
                                catch (KeyNotFoundException)
                                {
                                    this.schemaWriter.DispatchExtraction(
                                       mediaTypeObj.Schema.Title,
                                       mediaTypeObj.Schema);
                                }
                            }
                            else if (mediaTypeObj.Schema.Reference == null)
                            {
                                var sourceTitle = this.ResolveSourceTitle(reference);
                                if (!string.IsNullOrEmpty(sourceTitle))
                                {
                                    mediaTypeObj.Schema.Title = sourceTitle;
                                }

                                // Unlike responses, the derived title is only stored on the
                                // schema, and the schema is always registered under its pointer
                                // path.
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
        /// Determines if a request body schema is empty (no type or structure)
        /// </summary>
        /// <param name="schema">The schema to check</param>
        /// <returns>True if the schema is empty</returns>
        private bool IsEmptySchema(OpenApiSchema schema)
        {
            // Check that it has no type, properties, enum, composition, items or additionalProperties
            if (string.IsNullOrEmpty(schema.Type) &&
                (schema.Properties == null || schema.Properties.Count == 0) &&
                (schema.Enum == null || schema.Enum.Count == 0) &&
                (schema.OneOf == null || schema.OneOf.Count == 0) &&
                (schema.AnyOf == null || schema.AnyOf.Count == 0) &&
                (schema.AllOf == null || schema.AllOf.Count == 0) &&
                schema.Items == null &&
                schema.AdditionalProperties == null)
            {
                // A schema that only holds a $ref is treated as not empty.
                return schema.Reference == null;
            }

            return false;
        }

        /// <summary>
        /// Determines if a request body schema is inlineable (primitive type)
        /// </summary>
        /// <param name="schema">The schema to check</param>
        /// <returns>True if the schema is inlineable</returns>
        private bool IsInlineablePrimitive(OpenApiSchema schema)
        {
            // Check if it's a primitive type that doesn't need a title
            if (!string.IsNullOrEmpty(schema.Type))
            {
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
        /// Determines if a request body schema is an array containing inlineable items
        /// </summary>
        /// <param name="schema">The schema to check</param>
        /// <returns>True if the schema is an array with inlineable items</returns>
        private bool IsInlineableArray(OpenApiSchema schema)
        {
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

        private string ResolveSourceTitle(string reference)
        {
            // Handle path-based requestBody references: #/paths/{path}/{operation}/requestBody
            if (reference.StartsWith("#/paths/"))
            {
                var parts = reference.Split('/');
                // A path pointer splits into "#", "paths", path, operation, "requestBody", so five
                // parts are required.
                if (parts.Length >= 5)
                {
                    var path = parts[2];
                    var operation = parts[3];

                    // Convert API path to PascalCase names
                    var pathParts = path.Replace("~1", "/")
                        .Split('/')
                        .Where(p => !string.IsNullOrEmpty(p) && !p.StartsWith("{") && !p.EndsWith("}"))
                        .Select(this.ConvertSegment)
                        .ToList();

                    // Add capitalized operation 
                    pathParts.Add(this.ToPascalCase(operation));

                    // Add "Request" suffix
                    pathParts.Add("Request");

                    // Join all parts to form the title
                    return string.Join("", pathParts);
                }
            }
            // Handle component requestBody references: #/components/requestBodies/{requestBodyName}
            else if (reference.StartsWith("#/components/requestBodies/"))
            {
                var requestBodyName = reference.Substring("#/components/requestBodies/".Length);
                // E.g. component "create-pet" gives "CreatePetRequest"; the key is split on '-',
                // '_', '.' and spaces.
                return this.ToPascalCase(requestBodyName) + "Request";
            }

            return null;
        }

        private string ToPascalCase(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }

            // Handle multi-word names by splitting on common separators
            var words = name.Split(new[] { '-', '_', '.', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Only the first letter of each word is upper-cased and the rest is kept, so "petID"
            // becomes "PetID".
            return string.Join("", words.Select(word => char.ToUpper(word[0]) + word.Substring(1)));
        }

        private string ConvertSegment(string name)
        {
            return this.ToPascalCase(name);
        }
    }
}
