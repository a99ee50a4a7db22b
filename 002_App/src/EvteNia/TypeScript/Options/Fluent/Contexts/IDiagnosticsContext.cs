using System;
using EvteNia.TypeScript.Options.Fluent.Builders;

namespace EvteNia.TypeScript.Options.Fluent.Contexts;

/// <summary>
/// Public, so changing this signature breaks callers outside the assembly.
/// </summary>
public interface IDiagnosticsContext<out TOptions>
{
	TOptions WithDiagnostics(Action<IDiagnosticsBuilder> configure);
}
