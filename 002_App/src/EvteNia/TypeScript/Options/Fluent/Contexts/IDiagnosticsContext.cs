/*
 * Takes diagnostics settings through a builder callback and returns TOptions for chaining.
 */
using System;

namespace EvteNia.TypeScript.Options.Fluent.Contexts;

public interface IDiagnosticsContext<out TOptions>
{
	TOptions WithDiagnostics(Action<IDiagnosticsBuilder> configure);
}
