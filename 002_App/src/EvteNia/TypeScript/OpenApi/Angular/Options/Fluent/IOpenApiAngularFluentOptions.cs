using System;
using EvteNia.OpenApi.Options.Fluent;
using EvteNia.TypeScript.Angular.Shared.Options.Fluent;
using EvteNia.TypeScript.Angular.Shared.Options.Fluent.Contexts;
using EvteNia.TypeScript.Options.Fluent.Contexts;

namespace EvteNia.TypeScript.OpenApi.Angular.Options.Fluent;

/// <summary>
/// OpenAPI-specific generation options contract for OpenAPI client generation
/// Contains all settings required to generate Angular TypeScript clients from OpenAPI specifications.
/// </summary>
public interface IOpenApiAngularFluentOptions :
    IAngularFluentOptions,
    IAngularContext<IAngularFluentOptions>,
    IDiagnosticsContext<IOpenApiAngularFluentOptions>,
    IFileManagementContext<IOpenApiAngularFluentOptions>,
    INamingContext<IOpenApiAngularFluentOptions>,
    IOpenApiContext<IOpenApiAngularFluentOptions>
{
    /// <summary>
    /// The `new` keyword hides the inherited method so that chaining returns the OpenAPI options
    /// type instead of the base Angular options.
    /// </summary>
    new IOpenApiAngularFluentOptions WithAngularOptions(Action<IAngularOptionsBuilder> configure);
}
