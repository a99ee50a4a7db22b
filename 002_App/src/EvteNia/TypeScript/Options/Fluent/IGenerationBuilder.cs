/*
 * Declares an internal fluent builder for generation settings in which each method returns
 * IGenerationBuilder, so calls chain. Type selection is given as predicates over Type, and
 * constructor choice as a function from a Type to one ConstructorInfo.
 */
using System;
using System.Reflection;
using App.Reflection.Proxies;

namespace EvteNia.TypeScript.Options.Fluent;

/// <summary>
/// Builder for generation settings
/// </summary>
internal interface IGenerationBuilder
{
    IGenerationBuilder WithGenerator(LoadOrder loadOrder);

    IGenerationBuilder ResetGeneration();

    IGenerationBuilder DisableCaching();

    IGenerationBuilder EnableCaching();

    IGenerationBuilder SetEnabled(bool enabled = true);

    IGenerationBuilder FilterTypes(Func<Type, bool> predicate);

    IGenerationBuilder ExcludeTypesWhere(Func<Type, bool> predicate);

    IGenerationBuilder WithOptions(MatchScope scope);

    IGenerationBuilder IncludeTypesWhere(Func<Type, bool> predicate);

    IGenerationBuilder SelectConstructors(Func<Type, ConstructorInfo> selector);
}
