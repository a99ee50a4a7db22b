using System.Collections.Generic;
using System.Linq;
using App.Documents;
using App.OpenApi;
using Codegen.Core;
using EvteNia.OpenApi.Models;
using ParamKind = Abstractions.ParamKind;

namespace Codegen.Angular;

/// <summary>
/// Implementation of TypeScript client document builder.
/// </summary>
internal class ReachableSchemaCollector : IClientBuilder
{
    private readonly FilterOptions _typeScriptOptions;

    /// <summary>
    /// Initializes a new instance with client generation options.
    /// </summary>
    /// <param name="options">TypeScript client generation options.</param>
    public ReachableSchemaCollector(FilterOptions options)
    {
        _typeScriptOptions = options;
    }

    /// <summary>
    /// Builds the final client document from collected schemas and operations.
    /// </summary>
    /// <param name="schemaManager">Schema manager containing all processed schemas.</param>
    /// <param name="operations">List of collected operations.</param>
    /// <returns>Final client document with filtered schemas and operations.</returns>
    public ApiDescription CollectSchemas(ISchemaRegistry schemaManager, List<App.OpenApi.OperationContext> operations)
    {
        // Get all schemas from schema manager
        var allSchemas = schemaManager.All();

        // Apply operation filtering
        var filteredOperations = _typeScriptOptions.OperationFilter != null
            ? operations.Where(FilterOperation).ToList()
            : operations;

        // Filter header parameters if filter is provided
        if (_typeScriptOptions.HeaderFilter != null)
        {
            foreach (var operation in filteredOperations)
            {
                // Only header parameters are offered to the filter. Path, query and other
                // parameters always stay.
                var filteredParameters = operation.Parameters()
                    .Where(parameter =>
                        parameter.Location != ParamKind.Header || // Keep non-header parameters
                        _typeScriptOptions.HeaderFilter.Invoke(new HeaderFilterContext(parameter, operation))) // Filter header parameters
                    .ToList();
                operation.Parameters(filteredParameters);
            }
        }

        // Filter schemas used in filtered operations
        List<PathEntry> filteredSchemas;
        // Without an operation filter, every registered schema is kept, even when the header
        // filter has removed parameters that used some of them.
        if (_typeScriptOptions.OperationFilter != null)
        {
            filteredSchemas = CollectUsedSchemas(filteredOperations, allSchemas);
        }
        else
        {
            filteredSchemas = allSchemas.Values.ToList();
        }

        var clientDocument = new ApiDescription();
        // Both the schemas and the operations are passed through the same Operations setter, one
        // after the other.
        clientDocument.Operations(filteredSchemas);
        clientDocument.Operations(filteredOperations);

        return clientDocument;
    }

    /// <summary>
    /// Collects the schemas reachable from the given operations.
    /// </summary>
    /// <param name="operations">Operations to start from.</param>
    /// <param name="allSchemas">All registered schemas.</param>
    /// <returns>Schemas used by the operations.</returns>
    private List<PathEntry> CollectUsedSchemas(List<App.OpenApi.OperationContext> operations, Dictionary<string, PathEntry> allSchemas)
    {
        // Collect schemas used in filtered operations
        var usedSchemas = new HashSet<PathEntry>();
        var paramQueue = new Queue<PathEntry>();

        // Initial collection from operations
        foreach (var operation in operations)
        {
            if (operation.Response()?.Details?.DataType != null)
            {
                var schema = operation.Response().Details.DataType;
                // A schema is marked as used at the moment it is queued, so each schema is queued
                // at most once, and cycles between types still end.
                if (!usedSchemas.Contains(schema))
                {
                    paramQueue.Enqueue(schema);
                    usedSchemas.Add(schema);
                }
            }
            if (operation.Response()?.Details?.ItemType != null)
            {
                var schema = operation.Response().Details.ItemType;
                if (!usedSchemas.Contains(schema))
                {
                    paramQueue.Enqueue(schema);
                    usedSchemas.Add(schema);
                }
            }
            // The parameters, the request body among them, seed the walk as the response does.
            foreach (var param in operation.Parameters())
            {
                if (param.ReturnTypeAndSchema?.DataType != null)
                {
                    var schema = param.ReturnTypeAndSchema.DataType;
                    if (!usedSchemas.Contains(schema))
                    {
                        paramQueue.Enqueue(schema);
                        usedSchemas.Add(schema);
                    }
                }
                if (param.ReturnTypeAndSchema?.ItemType != null)
                {
                    var schema = param.ReturnTypeAndSchema.ItemType;
                    if (!usedSchemas.Contains(schema))
                    {
                        paramQueue.Enqueue(schema);
                        usedSchemas.Add(schema);
                    }
                }
            }
        }

        // Traverse type dependency graph
        while (paramQueue.Count > 0)
        {
            var current = paramQueue.Dequeue();

            // Object types dependencies
            if (current.Info == SchemaKind.Object)
            {
                if (current.ObjectInfo?.Sections != null)
                    foreach (var variant in current.ObjectInfo.Sections.Values)
                    {
                        if (variant.ResolvedType != null && !usedSchemas.Contains(variant.ResolvedType))
                        {
                            paramQueue.Enqueue(variant.ResolvedType);
                            usedSchemas.Add(variant.ResolvedType);
                        }
                        if (variant.ItemType != null && !usedSchemas.Contains(variant.ItemType))
                        {
                            paramQueue.Enqueue(variant.ItemType);
                            usedSchemas.Add(variant.ItemType);
                        }
                        if (variant.DictionaryValueType != null && !usedSchemas.Contains(variant.DictionaryValueType))
                        {
                            paramQueue.Enqueue(variant.DictionaryValueType);
                            usedSchemas.Add(variant.DictionaryValueType);
                        }
                    }
            }

            // Array types dependencies
            if (current.Info == SchemaKind.Array)
            {
                // Each kind follows a single edge type. A schema whose kind is not one of the five
                // listed adds nothing further.
                if (current.ArrayInfo?.Condition != null && !usedSchemas.Contains(current.ArrayInfo.Condition))
                {
                    paramQueue.Enqueue(current.ArrayInfo.Condition);
                    usedSchemas.Add(current.ArrayInfo.Condition);
                }
            }

            // Union types dependencies
            if (current.Info == SchemaKind.Union)
            {
                if (current.UnionInfo?.MemberTypes != null)
                {
                    foreach (var prop in current.UnionInfo.MemberTypes)
                    {
                        if (prop != null && !usedSchemas.Contains(prop))
                        {
                            paramQueue.Enqueue(prop);
                            usedSchemas.Add(prop);
                        }
                    }
                }
            }

            // Iterable type dependencies
            if (current.Info == SchemaKind.Iterable)
            {
                if (current.DictionaryInfo?.ValueType != null && !usedSchemas.Contains(current.DictionaryInfo.ValueType))
                {
                    paramQueue.Enqueue(current.DictionaryInfo.ValueType);
                    usedSchemas.Add(current.DictionaryInfo.ValueType);
                }
            }

            // Intersection type dependencies
            if (current.Info == SchemaKind.Intersection)
            {
                if (current.ReferenceInfo?.TargetType != null && !usedSchemas.Contains(current.ReferenceInfo.TargetType))
                {
                    paramQueue.Enqueue(current.ReferenceInfo.TargetType);
                    usedSchemas.Add(current.ReferenceInfo.TargetType);
                }
            }
        }

        // The order of the result comes from HashSet enumeration, not from the document or the
        // walk.
        return usedSchemas.ToList();
    }

    /// <summary>
    /// Checks if an operation should be included in the document.
    /// </summary>
    /// <param name="operation">Operation to check.</param>
    /// <returns>True if operation should be kept; otherwise, false.</returns>
    private bool FilterOperation(App.OpenApi.OperationContext operation)
    {
        // The filter gets the operation through the IOperationContext interface, and an exception
        // it throws ends the whole build.
        return _typeScriptOptions.OperationFilter.Invoke(operation);
    }
}
