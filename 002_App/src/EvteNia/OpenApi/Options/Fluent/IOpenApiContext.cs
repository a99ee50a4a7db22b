using System;

namespace EvteNia.OpenApi.Options.Fluent;

/// <summary>
/// Context interface for OpenAPI configuration within fluent options
/// </summary>
public interface IOpenApiContext<out TSelf> 
{
    /// <summary>
    /// Configures OpenAPI-specific options
    /// </summary>
    TSelf WithOpenApiOptions(Action<IOpenApiOptionsBuilder> configure);
}
