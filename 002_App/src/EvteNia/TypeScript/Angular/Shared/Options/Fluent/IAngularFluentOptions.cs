using EvteNia.TypeScript.Angular.Shared.Options.Fluent.Contexts;
using EvteNia.TypeScript.Options.Fluent.Contexts;

namespace EvteNia.TypeScript.Angular.Shared.Options.Fluent;

/// <summary>
/// Fluent options shared by every Angular client generation: the Angular settings and the layout
/// of the TypeScript files.
/// </summary>
public interface IAngularFluentOptions :
    IAngularContext<IAngularFluentOptions>,
    ITypeScriptContext<IAngularFluentOptions>
{
}
