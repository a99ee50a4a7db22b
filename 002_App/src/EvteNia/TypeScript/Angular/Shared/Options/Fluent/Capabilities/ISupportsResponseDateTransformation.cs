namespace EvteNia.TypeScript.Angular.Shared.Options.Fluent.Capabilities;

/// <summary>
/// Date strings in response bodies become Date objects before they reach the caller.
/// </summary>
public interface ISupportsResponseDateTransformation<TBuilder> where TBuilder : ISupportsResponseDateTransformation<TBuilder>
{
    TBuilder WithResponseDateTransformation();
}
