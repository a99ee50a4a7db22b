/*
 * Adapts an API parameter and its operation to the header filter interface, reading every value
 * live from the two wrapped objects rather than copying it.
 */
using System;
using App.Documents;
using EvteNia.OpenApi.Models;
using ResponseKind = Codegen.Core.PropertyKind;

namespace App.OpenApi;

internal class HeaderFilterContext : IHeaderFilterContext
{
    private readonly ApiParameter _parameter;
    private readonly OperationContext _operation;

    public HeaderFilterContext(ApiParameter parameter, OperationContext operation)
    {
        // Both constructor arguments are required; null throws ArgumentNullException naming the
        // argument.
        _parameter = parameter ?? throw new ArgumentNullException(nameof(parameter));
        _operation = operation ?? throw new ArgumentNullException(nameof(operation));
    }

    public string HeaderName => _parameter.Name;

    public bool IsRequired => _parameter.IsRequired;

    public string? ServiceTag => _operation.ServiceTag;

    /// <summary>
    /// Yields the operation's HTTP method as an upper-case verb, e.g. Post gives "POST".
    /// </summary>
    public string ResolveTypeName => GetHttpMethodString(_operation.Method());

    public string ToDisplayString => _operation.OperationId;

    private static string GetHttpMethodString(ResponseKind method)
    {
        // Any kind outside the eight listed verbs maps to "UNKNOWN" instead of throwing.
        return method switch
        {
            ResponseKind.Get => "GET",
            ResponseKind.Post => "POST",
            ResponseKind.Put => "PUT",
            ResponseKind.Delete => "DELETE",
            ResponseKind.Options => "OPTIONS",
            ResponseKind.Head => "HEAD",
            ResponseKind.Patch => "PATCH",
            ResponseKind.Trace => "TRACE",
            _ => "UNKNOWN"
        };
    }
}
