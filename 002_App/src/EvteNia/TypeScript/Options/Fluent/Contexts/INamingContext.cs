/*
 * Takes naming settings through an INamingBuilder callback and returns TOptions for chaining.
 */
using System;

namespace EvteNia.TypeScript.Options.Fluent.Contexts;

public interface INamingContext<out TOptions>
{
	TOptions WithNaming(Action<INamingBuilder> configure);
}
