namespace EvteNia.OpenApi.Models;

/// <summary>
/// Context passed to operation filters
/// </summary>
public interface IOperationContext
{
    /// <summary>
    /// HTTP method of the operation being filtered.
    /// </summary>
    string HttpMethod { get; }

    string OperationId { get; }

    string Path { get; }

    string ServiceTag { get; }
}
