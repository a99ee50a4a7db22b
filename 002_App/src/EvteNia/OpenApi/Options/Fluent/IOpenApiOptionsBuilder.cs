using System;
using EvteNia.OpenApi.Models;

namespace EvteNia.OpenApi.Options.Fluent;

/// <summary>
/// Builder interface for configuring OpenAPI operation and header filters
/// </summary>
public interface IOpenApiOptionsBuilder
{
    /// <summary>
    /// Options are chained, and each call returns the same builder.
    /// </summary>
    IOpenApiOptionsBuilder WithStrictValidation();

    /// <summary>
    /// The filter receives each operation's context and returns a bool.
    /// </summary>
    IOpenApiOptionsBuilder WithOperationFilter(Func<IOperationContext, bool> filter);

    IOpenApiOptionsBuilder WithHeaderFilter(Func<IHeaderFilterContext, bool> filter);

    /// <summary>
    /// Schemas of this OpenAPI type and format are generated as clrType; a later call for the same
    /// pair replaces the earlier one.
    /// </summary>
    IOpenApiOptionsBuilder WithTypeMapping(string openApiType, string format, Type clrType);
}
