/*
 * Takes filter rule settings through a builder callback and returns TOptions for chaining.
 */
using System;

namespace EvteNia.TypeScript.Options.Fluent.Contexts;

internal interface IFilterRulesContext<out TOptions>
{
	TOptions WithFilterRules(Action<IFilterRulesBuilder> configure);
}
