using System;

namespace EvteNia.TypeScript.Angular.Shared.Options.Fluent.Contexts;

/// <summary>
/// Context interface for Angular configuration within fluent options
/// </summary>
public interface IAngularContext<out TOptions>
{
    /// <summary>
    /// The covariant TOptions lets a derived options interface return itself.
    /// </summary>
    TOptions WithAngularOptions(Action<IAngularOptionsBuilder> configure);
}
