/*
 * Takes dynamic template settings through a builder callback and returns TOptions for chaining.
 */
using System;

namespace EvteNia.TypeScript.Options.Fluent.Contexts;

internal interface IDynamicTemplatesContext<out TOptions>
{
	TOptions WithDynamicTemplates(Action<IDynamicTemplateBuilder> configure);
}
