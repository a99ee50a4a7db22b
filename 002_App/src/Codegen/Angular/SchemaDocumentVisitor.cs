/*
 * Walks an OpenAPI document's parameter schemas and passes each one that cannot stay inline to the
 * schema writer for extraction into a named type. Visit scans component parameters, then path-item
 * parameters, then operation parameters, and applies the same filter in each: the parameter is not
 * a reference, has a schema, has no content map, and its schema fails IsInlineSchema. A titled
 * schema is dispatched under its title only when the registry lookup for that title throws
 * KeyNotFoundException. An untitled one is dispatched under a JSON pointer to where it sits in the
 * document.
 */
using System;
using System.Collections.Generic;
using App.Documents;
using Codegen.Core;

namespace Codegen.Angular
{
    /// <summary>
    /// Hands complex parameter schemas on for extraction into named types.
    /// </summary>
    class SchemaDocumentVisitor : IDocumentWriter
    {
        /// <summary>
        /// Receives every extraction request; this class builds no types itself, it only chooses
        /// which schemas to send and under what name.
        /// </summary>
        readonly ISchemaWriter writer;
        /// <summary>
        /// Consulted only to ask whether a titled schema is already registered; nothing is written
        /// to it here.
        /// </summary>
        readonly ISchemaRegistry registry;
        /// <summary>
        /// Initializes the visitor.
        /// </summary>
        public SchemaDocumentVisitor(ISchemaWriter writer, ISchemaRegistry registry)
        {
            this.writer = writer;
            this.registry = registry;
        }

        /// <summary>
        /// Visits component, path and operation parameters.
        /// </summary>
        public void Visit(Microsoft.OpenApi.Models.OpenApiDocument document)
        {
            // The three passes are independent and run in this fixed order, so the writer sees
            // component parameters before path-level ones and path-level ones before
            // operation-level ones.
            this.ProcessComponentParameters(document);
            this.ProcessPathParameters(document);
            this.ProcessOperationParameters(document);
        }

        /// <summary>
        /// Processes the parameters defined in the components section.
        /// </summary>
        private void ProcessComponentParameters(Microsoft.OpenApi.Models.OpenApiDocument document)
        {
            // Documents without a components section, or without parameters in it, are skipped
            // rather than failing on null.
            if (document.Components?.Parameters != null)
            {
                foreach (var entry in document
                        .Components.Parameters)
                {
                    // The dictionary key, not the parameter's own name, is what goes into the
                    // pointer below.
                    var parameter = entry.Value;

                    // Only non-referenced parameters with a schema are considered
                    if (parameter.Reference == null &&
                        parameter.Schema != null)
                    {
                        // do not resolve parameters with content
                        if (parameter.Content == null ||
                            parameter.Content.Count == 0)
                        {
                            // Schemas that can be written inline at the use site, such as a plain
                            // string or an array of integers, never become separate types.
                            if (!this.IsInlineSchema(parameter.Schema))
                            {
                                if (!System.String.IsNullOrEmpty(parameter.Schema.Title))
                                {
                                    // Find is called only for its exception and its return value
                                    // is ignored. A hit means the title is already registered and
                                    // nothing is dispatched. Only KeyNotFoundException triggers
                                    // dispatch; any other exception from Find propagates out of
                                    // Visit.
                                    try
                                    {
                                        // Already registered under its title
                                        this.registry.Find(parameter.Schema.Title);
                                    }
                                    catch (System.Collections.Generic.KeyNotFoundException)
                                    {
                                        this.writer.DispatchExtraction(
                                            parameter.Schema.Title,
                                            parameter.Schema);
                                    }
                                }
                                else
                                {
                                    // Untitled schemas get a pointer to their own location, with
                                    // no registry check; for the key limit this gives
                                    // #/components/parameters/limit/schema. The key is inserted as
                                    // it stands.
                                    var pointer = $"#/components/parameters/{entry.Key}/schema";
                                    this.writer.DispatchExtraction(pointer,
                                        parameter.Schema);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Processes the parameters defined on path items.
        /// </summary>
        private void ProcessPathParameters(Microsoft.OpenApi.Models.OpenApiDocument document)
        {
            if (document.Paths != null)
            {
                foreach (var entry in document.Paths)
                {
                    var path = entry.Key;
                    var pathItem =
                        entry.Value;

                    // Path items without a parameter list are skipped; this pass covers parameters
                    // declared on the path item itself, and operation-level ones are handled in
                    // ProcessOperationParameters.
                    if (pathItem.Parameters != null)
                    {
                        // A counting loop rather than foreach, because the position is part of the
                        // pointer; skipped parameters still advance index, so the number matches
                        // the parameter's position in the source list.
                        for (var index = 0;
                             index < pathItem.Parameters.Count;
                             index++)
                        {
                            var parameter =
                                pathItem.Parameters[index];

                            // Only non-referenced parameters with a schema are considered
                            if (parameter.Reference == null &&
                                parameter.Schema != null)
                            {
                                // do not resolve parameters with content
                                if (parameter.Content == null ||
                                    parameter.Content.Count == 0)
                                {
                                    if (!this.IsInlineSchema(parameter.Schema))
                                    {
                                        if (!System.String.IsNullOrEmpty(parameter.Schema
                                                .Title))
                                        {
                                            try
                                            {
                                                // Already registered under its title
                                                this.registry.Find(
                                                    parameter.Schema.Title);
                                            }
                                            catch (System.Collections.Generic.KeyNotFoundException)
                                            {
                                                this.writer.DispatchExtraction(
                                                    parameter.Schema.Title,
                                                    parameter.Schema);
                                            }
                                        }
                                        else
                                        {
                                            // Each slash in the path key becomes ~1, the JSON
                                            // Pointer escape for a slash, so the whole path stays
                                            // one pointer segment; for path /pets/{id} and index 0
                                            // the pointer is
                                            // #/paths/~1pets~1{id}/parameters/0/schema.
                                            var escapedPath = path.Replace("/", "~1");
                                            var pointer = $"#/paths/{escapedPath}/parameters/{index}/schema";
                                            this.writer.DispatchExtraction(pointer,
                                                parameter.Schema);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Processes the parameters defined on operations.
        /// </summary>
        private void ProcessOperationParameters(Microsoft.OpenApi.Models.OpenApiDocument document)
        {
            if (document.Paths != null)
            {
                foreach (var entry in document.Paths)
                {
                    var path = entry.Key;
                    var pathItem =
                        entry.Value;

                    if (pathItem.Operations != null)
                    {
                        foreach (var operationEntry in
                                 pathItem.Operations)
                        {
                            var operationType = operationEntry.Key;
                            var operation =
                                operationEntry.Value;

                            // Operations without parameters are skipped; the index below counts
                            // positions within one operation's list and restarts at zero for each
                            // operation.
                            if (operation.Parameters != null)
                            {
                                for (var index = 0;
                                     index < operation.Parameters
                                         .Count;
                                     index++)
                                {
                                    var parameter =
                                        operation.Parameters[index];

                                    // Only non-referenced parameters with a schema are considered
                                    if (parameter.Reference == null &&
                                        parameter.Schema != null)
                                    {
                                        // do not resolve parameters with content
                                        if (parameter.Content == null ||
                                            parameter.Content.Count == 0)
                                        {
                                            if (!this.IsInlineSchema(
                                                    parameter.Schema))
                                            {
                                                if (!System.String.IsNullOrEmpty(parameter.Schema
                                                        .Title))
                                                {
                                                    try
                                                    {
                                                        // Already registered under its title
                                                        this.registry.Find(
                                                            parameter.Schema.Title);
                                                    }
                                                    catch (System.Collections.Generic.KeyNotFoundException)
                                                    {
                                                        this.writer.DispatchExtraction(
                                                            parameter.Schema.Title,
                                                            parameter.Schema);
                                                    }
                                                }
                                                else
                                                {
                                                    var escapedPath = path.Replace("/", "~1");
                                                    // The operation type's enum name is lowercased to
                                                    // match the HTTP method key used in the document, so
                                                    // Get becomes get, and index 2 under GET /pets/{id}
                                                    // yields
                                                    // #/paths/~1pets~1{id}/get/parameters/2/schema.
                                                    var method =
                                                        operationType.ToString().ToLower();
                                                    var pointer =
                                                        $"#/paths/{escapedPath}/{method}/parameters/{index}/schema";
                                                    this.writer.DispatchExtraction(pointer,
                                                        parameter.Schema);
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

        /// <summary>
        /// Checks whether a schema can stay inline.
        /// </summary>
        private System.Boolean IsInlineSchema(Microsoft.OpenApi.Models.OpenApiSchema schema)
        {
            // Primitive types (string, number, integer, boolean, null)
            if (this.IsPrimitiveType(schema.Type))
            {
                // A primitive schema stays inline whatever its format or other constraints, since
                // only Type is checked.
                return true;
            }

            // Arrays of inline items
            if (schema.Type == "array" && schema.Items != null)
            {
                // Arrays of primitive items without a reference
                if (this.IsPrimitiveType(schema.Items.Type) &&
                    schema.Items.Reference == null)
                {
                    // An array of primitive items, such as an array of string, stays inline; an
                    // items reference instead sends the array to extraction.
                    return true;
                }

                // Arrays of objects without a reference and without properties
                if (schema.Items.Type == "object" &&
                    schema.Items.Reference == null)
                {
                    // An object item with no properties, or an empty map, has nothing to declare,
                    // so the array stays inline; an object item with even one property makes the
                    // array extractable.
                    if (schema.Items.Properties == null ||
                        schema.Items.Properties.Count == 0)
                    {
                        return true;
                    }
                }
            }

            // Everything else is extracted: objects, arrays without items, arrays whose items are
            // referenced or have properties, arrays of arrays, and schemas whose Type is null.
            return false;
        }

        /// <summary>
        /// Checks whether a type name is a primitive type.
        /// </summary>
        private System.Boolean IsPrimitiveType(System.String type)
        {
            // Exact, case-sensitive comparison: a Type of null or String is not primitive.
            return type == "string" || type == "number" ||
                   type == "integer" || type == "boolean" ||
                   type == "null";
      }
    }
}
