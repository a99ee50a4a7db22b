/*
 * Takes a read-only snapshot of an operation's id, HTTP method, summary and description. Null text
 * becomes an empty string, so the getters never return null. The method string is mapped to a
 * PropertyKind once, in the constructor.
 */
#pragma warning disable CS1591
using System;
using Codegen.Core;

namespace Codegen.Angular;

internal class OperationModel : IModelNode
{
    private readonly string _operationId;
    private readonly PropertyKind _httpMethod;
    private readonly string _summary;
    private readonly string _description;

    public string GetOperationId
    {
        get
        {
            return _operationId;
        }
    }

    public PropertyKind GetHttpMethod
    {
        get
        {
            return _httpMethod;
        }
    }

    public string GetSummary
    {
        get
        {
            return _summary;
        }
    }

    public string GetDescription
    {
        get
        {
            return _description;
        }
    }

    public OperationModel(IOperation operation)
    {
        if (operation == null)
        {
            throw new ArgumentNullException(nameof(operation));
        }

        _operationId = operation.GetOperationId() ?? string.Empty;
        _httpMethod = ParseHttpMethod(operation.GetMethod());
        _summary = operation.Summary ?? string.Empty;
        _description = operation.Description ?? string.Empty;
    }

    /// <summary>
    /// Matching ignores case, so "patch" gives Patch. Null or any unlisted method, such as
    /// "CONNECT", gives Get.
    /// </summary>
    private static PropertyKind ParseHttpMethod(string? method)
    {
        return method?.ToUpperInvariant() switch
        {
            "GET" => PropertyKind.Get,
            "POST" => PropertyKind.Post,
            "PUT" => PropertyKind.Put,
            "DELETE" => PropertyKind.Delete,
            "PATCH" => PropertyKind.Patch,
            "HEAD" => PropertyKind.Head,
            "OPTIONS" => PropertyKind.Options,
            "TRACE" => PropertyKind.Trace,
            _ => PropertyKind.Get
        };
    }
}
#pragma warning restore CS1591
