using System;

namespace EvteNia.TypeScript.Angular.Shared.Options.Fluent.Capabilities;

/// <summary>
/// Builder for the scope of the @Service() decorator
/// </summary>
public interface IServiceDecoratorBuilder
{
    /// <summary>
    /// The service is not provided automatically; components list it in their providers.
    /// </summary>
    IServiceDecoratorBuilder ComponentScoped();
}

/// <summary>
/// Services get Angular's @Service() decorator instead of @Injectable, which implies inject().
/// </summary>
public interface ISupportsServiceDecorator<TBuilder> where TBuilder : ISupportsServiceDecorator<TBuilder>
{
    TBuilder WithServiceDecorator();

    TBuilder WithServiceDecorator(Action<IServiceDecoratorBuilder> configure);
}
