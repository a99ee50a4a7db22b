/*
 * IHttpOptionsBuilder's methods return TSelf, which here is IAngularOptionsBuilder, so they chain
 * with the Angular methods declared below.
 */
using System;
using EvteNia.TypeScript.Angular.Shared.Options.Fluent.Capabilities;
using EvteNia.TypeScript.Http.Shared.Options.Fluent;

namespace EvteNia.TypeScript.Angular.Shared.Options.Fluent;

/// <summary>
/// Builder for Angular-specific client options
/// </summary>
public interface IAngularOptionsBuilder : IHttpOptionsBuilder<IAngularOptionsBuilder>,
    ISupportsHttpResources<IAngularOptionsBuilder>,
    ISupportsObserveResponse<IAngularOptionsBuilder>,
    ISupportsResponseDateTransformation<IAngularOptionsBuilder>,
    ISupportsInterceptors<IAngularOptionsBuilder>,
    ISupportsServiceDecorator<IAngularOptionsBuilder>
{
    /// <summary>
    /// When no name is passed, the token name is "BASE_URL".
    /// </summary>
    IAngularOptionsBuilder WithBaseUrlToken(string tokenName = "BASE_URL");

    IAngularOptionsBuilder WithErrorHandling();

    /// <summary>
    /// This overload takes a callback that receives an IErrorHandlingBuilder, whose methods each
    /// take a list of status codes.
    /// </summary>
    IAngularOptionsBuilder WithErrorHandling(Action<IErrorHandlingBuilder> configure);

    IAngularOptionsBuilder WithInjectFunction();

    IAngularOptionsBuilder WithProvidedIn(string providedIn);
}
