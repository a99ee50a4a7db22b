using System;

namespace EvteNia.TypeScript.Options.Fluent;

/// <summary>
/// Builder for diagnostics settings
/// </summary>
public interface IDiagnosticsBuilder
{
    /// <summary>
    /// Logging is turned on when called with no argument.
    /// </summary>
    IDiagnosticsBuilder EnableVerboseLogging(bool enable = true);

    IDiagnosticsBuilder WithLogger(Action<string> logger);
}
