using System;

namespace EvteNia.TypeScript.Angular.Shared.Options.Fluent.Capabilities;

/// <summary>
/// Builder for the httpResource form of the generated calls
/// </summary>
public interface IHttpResourceBuilder
{
    /// <summary>
    /// Adds a trigger signal, so a resource loads only once the caller sets it.
    /// </summary>
    IHttpResourceBuilder WithTrigger();
}

/// <summary>
/// Generated calls use Angular's httpResource with signals instead of returning an Observable.
/// </summary>
public interface ISupportsHttpResources<TBuilder> where TBuilder : ISupportsHttpResources<TBuilder>
{
    TBuilder WithHttpResources();

    TBuilder WithHttpResources(Action<IHttpResourceBuilder> configure);
}
