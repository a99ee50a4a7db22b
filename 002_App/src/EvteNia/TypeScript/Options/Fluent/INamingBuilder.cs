/*
 * Each method takes a function from an INamingContext (type name, file name and path) to a string,
 * and returns the builder for chaining.
 */
using System;

namespace EvteNia.TypeScript.Options.Fluent;

/// <summary>
/// Builder for naming transformations
/// </summary>
public interface INamingBuilder
{
    INamingBuilder Types(Func<INamingContext, string> transformer);

    INamingBuilder Paths(Func<INamingContext, string> transformer);

    INamingBuilder FileNames(Func<INamingContext, string> transformer);
}
