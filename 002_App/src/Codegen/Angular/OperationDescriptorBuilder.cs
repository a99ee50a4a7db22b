/*
 * Turns each OpenAPI operation that has an operationId into an Operation record and registers it
 * in the given collector under that id. It walks every path and each HTTP method on that path. It
 * copies the id, method, path, summary, description, deprecation flag, first tag and the source
 * operation, and replaces a null summary or description with an empty string. A null document or
 * path map registers nothing.
 */
using System;
using System.Linq;
using App.Documents;
using Codegen.Core;
using Microsoft.OpenApi.Models;

namespace Codegen.Angular;

using App.Documents;
using Codegen.Core;
using Microsoft.OpenApi.Models;
using System;

/// <summary>
/// Operation definition collector implementation.
/// </summary>
internal class OperationDescriptorBuilder : IDocumentMerger
{
    public void BuildOperationDescriptors(OpenApiDocument document, IRecordStore collector)
    {
        if (document?.Paths == null)
            return;

        foreach (var pathEntry in document.Paths)
        {
            var path = pathEntry.Key;
            var pathItem = pathEntry.Value;

            foreach (var operationEntry in pathItem.Operations)
            {
                // The method is converted before the operationId check, so an unsupported
                // operation type throws even for an operation that would otherwise be skipped.
                var httpMethod = ConvertHttpMethod(operationEntry.Key);
                var operation = operationEntry.Value;

                // Only collect operations with operationId
                if (!string.IsNullOrEmpty(operation.OperationId))
                {
                    var operationDefinition = new Operation();
                    operationDefinition.SetOperationId(operation.OperationId);
                    operationDefinition.SetHttpMethod(httpMethod);
                    operationDefinition.SetPath(path);
                    operationDefinition.SetSummary(operation.Summary ?? "");
                    operationDefinition.SetDescription(operation.Description ?? "");
                    operationDefinition.SetIsDeprecated(operation.Deprecated);
                    // The group comes from the first tag only. For example, tags [pets, admin]
                    // give "pets", and a null or empty tag list gives an empty string.
                    operationDefinition.SetGroup(operation.Tags?.FirstOrDefault()?.Name ?? "");
                    operationDefinition.SetOpenApiOperation(operation);

                    collector.Register(operation.OperationId, operationDefinition);
                }
            }
        }
    }

    private ResponseKind ConvertHttpMethod(OperationType operationType)
    {
        // Maps the eight OpenAPI operation types one to one onto ResponseKind. Any other value
        // throws ArgumentOutOfRangeException.
        return operationType switch
        {
            OperationType.Get => ResponseKind.GET,
            OperationType.Post => ResponseKind.POST,
            OperationType.Put => ResponseKind.PUT,
            OperationType.Delete => ResponseKind.DELETE,
            OperationType.Patch => ResponseKind.PATCH,
            OperationType.Head => ResponseKind.HEAD,
            OperationType.Options => ResponseKind.OPTIONS,
            OperationType.Trace => ResponseKind.TRACE,
            _ => throw new ArgumentOutOfRangeException(nameof(operationType), operationType, "Unsupported HTTP method")
        };
    }
}
