using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using App.Documents;
using Microsoft.OpenApi;
using Microsoft.OpenApi.Any;
using Microsoft.OpenApi.Interfaces;
using Microsoft.OpenApi.Models;
using Microsoft.OpenApi.Readers;
using Microsoft.OpenApi.Writers;

namespace App.OpenApi
{
    /// <summary>
    /// Inlines the request and response schemas found in x-webhooks
    /// </summary>
    internal class WebhookSchemaExtractor : IDocumentVisitor
    {
        private readonly ISchemaWriter writer;
        private readonly ISchemaRegistry registry;

        public WebhookSchemaExtractor(ISchemaWriter schemaWriter, ISchemaRegistry schemaRegistry)
        {
            writer = schemaWriter;
            registry = schemaRegistry;
        }

        public void ExtractFromDocument(OpenApiDocument doc)
        {
            // Webhooks are stored as extensions in x-webhooks
            if (doc.Extensions != null && doc.Extensions.ContainsKey("x-webhooks"))
            {
                ProcessWebhooksExtension(doc.Extensions["x-webhooks"]);
            }
        }

        private void ProcessWebhooksExtension(IOpenApiExtension webhooksExtension)
        {
            // x-webhooks is a JSON object where each key is the webhook name
            // and the value contains the webhook definition
            if (webhooksExtension is OpenApiObject webhooksObj)
            {
                // Entries whose value is not a JSON object are ignored, so malformed webhooks
                // produce no models.
                foreach (var webhookPair in webhooksObj)
                {
                    var webhookName = webhookPair.Key;
                    if (webhookPair.Value is OpenApiObject webhookDef)
                    {
                        ProcessWebhook(webhookName, webhookDef);
                    }
                }
            }
        }

        /// <summary>
        /// Every key whose value is an object is treated as an HTTP method. Other values are
        /// skipped without error.
        /// </summary>
        private void ProcessWebhook(string webhookName, OpenApiObject webhookObj)
        {
            // Each webhook contains HTTP methods (get, post, put, etc.)
            foreach (var methodPair in webhookObj)
            {
                if (methodPair.Value is OpenApiObject methodObj)
                {
                    // Process requestBody schemas
                    if (methodObj.ContainsKey("requestBody") && methodObj["requestBody"] is OpenApiObject requestBody)
                    {
                        ProcessRequestBody(webhookName, methodPair.Key, requestBody);
                    }
                    
                    // Process response schemas
                    if (methodObj.ContainsKey("responses") && methodObj["responses"] is OpenApiObject responses)
                    {
                        ProcessResponses(webhookName, methodPair.Key, responses);
                    }
                }
            }
        }

        private void ProcessRequestBody(string webhookName, string method, OpenApiObject requestBody)
        {
            if (requestBody.ContainsKey("content") && requestBody["content"] is OpenApiObject content)
            {
                foreach (var contentType in content)
                {
                    if (contentType.Value is OpenApiObject mediaType && mediaType.ContainsKey("schema"))
                    {
                        // Convert OpenApiObject to OpenApiSchema
                        var schema = ConvertToSchema(mediaType["schema"]);
                        
                        // Only process inline schemas (those with properties/allOf/oneOf/etc.)
                        if (schema != null && !IsSimpleSchema(schema))
                        {
                            // Generate inline model
                            var inlineName = $"Webhook{ToPascalCase(webhookName)}Payload";
                            // Registry lookup acts as an existence test: only a
                            // KeyNotFoundException leads to extraction, so a name already
                            // registered is left alone. Every content type of the same webhook
                            // maps to one name, so only a schema not yet registered is written.
                            try
                            {
                                registry.Find(inlineName);
                            }
                            catch (KeyNotFoundException)
                            {
                                writer.DispatchExtraction(inlineName, schema);
                            }
                        }
                    }
                }
            }
        }

        private void ProcessResponses(string webhookName, string method, OpenApiObject responses)
        {
            foreach (var responsePair in responses)
            {
                // Each response can contain content with schemas
                if (responsePair.Value is OpenApiObject response && response.ContainsKey("content"))
                {
                    if (response["content"] is OpenApiObject content)
                    {
                        foreach (var contentType in content)
                        {
                            if (contentType.Value is OpenApiObject mediaType && mediaType.ContainsKey("schema"))
                            {
                                // Convert OpenApiObject to OpenApiSchema
                                var schema = ConvertToSchema(mediaType["schema"]);
                                
                                // Only process inline schemas
                                if (schema != null && !IsSimpleSchema(schema))
                                {
                                    // Slashes in a media type are escaped as "~1" so the key stays
                                    // one JSON Pointer segment, e.g. "application/json" becomes
                                    // "application~1json".
                                    var escapedContentType = contentType.Key.Replace("/", "~1");
                                    // Response models are named by their location path, not by a
                                    // Payload name, and no registry check is made here, so each
                                    // qualifying response schema is dispatched.
                                    var refPath = $"#/x-webhooks/{webhookName}/{method}/responses/{responsePair.Key}/content/{escapedContentType}/schema";
                                    
                                    // Generate inline model from the reference path
                                    writer.DispatchExtraction(refPath, schema);
                                }
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Round-trips the raw extension value through JSON text so the OpenAPI reader can build a
        /// typed schema. Any exception, or a read that yields no "temp" component, gives null, and
        /// callers skip null schemas.
        /// </summary>
        private OpenApiSchema ConvertToSchema(IOpenApiAny schemaAny)
        {
            // Try to convert the IOpenApiAny to OpenApiSchema
            try
            {
                // Serialize to JSON and parse it back as OpenApiSchema
                var stringWriter = new StringWriter();
                var jsonWriter = new OpenApiJsonWriter(stringWriter);
                // Written as OpenAPI 3.0 JSON so that the text matches the "openapi": "3.0.0"
                // wrapper document it is spliced into below.
                schemaAny.Write(jsonWriter, OpenApiSpecVersion.OpenApi3_0);
                jsonWriter.Flush();
                var schemaJson = stringWriter.ToString();
                var reader = new OpenApiStringReader();
                
                // Wrap the schema in a minimal OpenAPI document so the reader can parse it
                var tempDocument = reader.Read(
                    $@"{{
                    ""openapi"": ""3.0.0"",
                    ""info"": {{ ""title"": ""temp"", ""version"": ""1.0.0"" }},
                    ""paths"": {{}},
                    ""components"": {{
                        ""schemas"": {{
                            ""temp"": {schemaJson}
                        }}
                    }}
                }}",
                    out var diagnostic
                );
                
                // Reader diagnostics are not inspected. A schema is used whenever the wrapper
                // produced a "temp" entry, even if the reader reported errors.
                if (tempDocument != null && tempDocument.Components?.Schemas?.ContainsKey("temp") == true)
                {
                    return tempDocument.Components.Schemas["temp"];
                }
            }
            catch
            {
                // If parsing fails, return null
            }
            
            return null;
        }

        /// <summary>
        /// Returns true for schemas that need no named model: a string, number, integer or boolean
        /// with no enum, properties or allOf/oneOf/anyOf, or an array whose items are a reference
        /// or themselves simple. Everything else, including objects, schemas with no type, and
        /// enums, counts as non-simple.
        /// </summary>
        private bool IsSimpleSchema(OpenApiSchema schema)
        {
            // Don't inline if it's ONLY a simple inline type (no complex nested schemas)
            // Primitives without enums, properties, or composition are simple
            if (!string.IsNullOrEmpty(schema.Type))
            {
                if ((schema.Type == "string" || schema.Type == "number" || schema.Type == "integer" || schema.Type == "boolean") &&
                    (schema.Enum == null || schema.Enum.Count == 0) &&
                    (schema.Properties == null || schema.Properties.Count == 0) &&
                    (schema.AllOf == null || schema.AllOf.Count == 0) &&
                    (schema.OneOf == null || schema.OneOf.Count == 0) &&
                    (schema.AnyOf == null || schema.AnyOf.Count == 0))
                {
                    return true; // Simple primitive, don't inline
                }
            }
            
            // Arrays with primitive items are simple
            if (schema.Type == "array" && schema.Items != null)
            {
                // Recursion handles nested arrays, e.g. an array of arrays of integers is simple,
                // while an array of inline objects is not.
                if (schema.Items.Reference != null || IsSimpleSchema(schema.Items))
                {
                    return true; // Don't inline arrays of named types or primitives
                }
            }
            
            return false;
        }
        
        /// <summary>
        /// Splits on underscore, hyphen and space, uppercases the first letter of each part and
        /// lowercases the rest, e.g. "order_created-v2" becomes "OrderCreatedV2". Null or empty
        /// input is returned unchanged.
        /// </summary>
        private string ToPascalCase(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;
                
            // Split by separators and capitalize
            var parts = name.Split(new[] { '_', '-', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            return string.Join("", parts.Select(p => char.ToUpper(p[0]) + p.Substring(1).ToLower()));
        }
    }
}
