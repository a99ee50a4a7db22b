namespace EvteNia.TypeScript.Angular.Shared.Options.Fluent.Capabilities;

/// <summary>
/// Generated calls return the whole HttpResponse, so callers can read its status and headers.
/// </summary>
public interface ISupportsObserveResponse<TBuilder> where TBuilder : ISupportsObserveResponse<TBuilder>
{
    TBuilder WithObserveResponse();
}
