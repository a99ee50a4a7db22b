namespace EvteNia.OpenApi.Models;

/// <summary>
/// Context passed to header filters
/// </summary>
public interface IHeaderFilterContext
{
    /// <summary>
    /// Name of the header being filtered.
    /// </summary>
    string HeaderName { get; }

    bool IsRequired { get; }

    string? ServiceTag { get; }

    string ResolveTypeName { get; }

    string ToDisplayString { get; }
}
