using System;
using App.Reflection.Proxies;

namespace EvteNia.TypeScript.Options.Fluent;

/// <summary>
/// Builder for templates applied to matching types
/// </summary>
internal interface IDynamicTemplateBuilder
{
    /// <summary>
    /// The configuration applies to types for which the predicate is true.
    /// </summary>
    IDynamicTemplateBuilder RegisterTemplate(Func<Type, bool> predicate, Action<IMemberOptionsBuilder> configure);
}
