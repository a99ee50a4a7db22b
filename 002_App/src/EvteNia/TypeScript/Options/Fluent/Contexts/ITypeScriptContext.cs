using System;

namespace EvteNia.TypeScript.Options.Fluent.Contexts;

/// <summary>
/// Returning TOptions lets WithTypeScriptOptions chain with the other With methods.
/// </summary>
public interface ITypeScriptContext<out TOptions>
{
	TOptions WithTypeScriptOptions(Action<ITypeScriptOptionsBuilder> configure);
}
