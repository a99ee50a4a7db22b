using System;

namespace EvteNia.TypeScript.Options.Fluent;

/// <summary>
/// Builder for rules that include or exclude types
/// </summary>
public interface IFilterRulesBuilder
{
    IFilterRulesBuilder ExcludeTypes<T>();

    IFilterRulesBuilder ExcludeTypes(params Type[] types);

    IFilterRulesBuilder ExcludeTypesByName(params string[] typeNames);

    /// <summary>
    /// One overload matches types by a string pattern, the other by a predicate.
    /// </summary>
    IFilterRulesBuilder MatchTypes(string pattern);

    IFilterRulesBuilder MatchTypes(Func<Type, bool> predicate);

    IFilterRulesBuilder MatchNamespaces(string pattern);
}
