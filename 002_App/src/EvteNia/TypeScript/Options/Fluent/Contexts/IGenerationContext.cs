/*
 * Takes generation settings through a builder callback; out TOptions makes the interface
 * covariant.
 */
using System;

namespace EvteNia.TypeScript.Options.Fluent.Contexts;

internal interface IGenerationContext<out TOptions>
{
	TOptions WithGeneration(Action<IGenerationBuilder> configure);
}
