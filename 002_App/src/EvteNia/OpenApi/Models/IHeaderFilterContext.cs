namespace EvteNia.OpenApi.Models;

/// <summary>
/// Context passed to header filters
/// </summary>
public interface IHeaderFilterContext
{
    /// <summary>
    /// Name of the header being filtered.
    /// </summary>
    string HeaderName();

    bool IsRequired();

    string? Description { get; }

    string ResolveTypeName();

    string ToDisplayString();
}
