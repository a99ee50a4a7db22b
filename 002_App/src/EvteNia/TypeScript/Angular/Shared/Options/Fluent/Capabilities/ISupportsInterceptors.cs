namespace EvteNia.TypeScript.Angular.Shared.Options.Fluent.Capabilities;

/// <summary>
/// Angular interceptors are generated next to the services.
/// </summary>
public interface ISupportsInterceptors<TBuilder> where TBuilder : ISupportsInterceptors<TBuilder>
{
    TBuilder WithInterceptors();
}
