/*
 * Fluent methods that append exclusion and match entries to separate lists in the shared engine
 * options and return the builder for chaining. Exclusions are kept by Type and by name. Matches
 * are kept as type-name patterns, namespace patterns or type predicates.
 */
using System;
using App.Contracts;
using App.Reflection.Proxies;
using App.Sync;
using EvteNia.TypeScript.Options.Fluent;

namespace App.OpenApi;

internal class FilterRulesBuilder(IEngineOptions configuration) : IFilterRulesBuilder
{
    private readonly IEngineOptions configuration = configuration ?? throw new System.ArgumentNullException(nameof(configuration));
    /// <summary>
    /// The generic form adds a single type. The params form adds each given type in order, and an
    /// empty call adds nothing.
    /// </summary>
    public IFilterRulesBuilder ExcludeTypes<T>()
    {
        configuration.Types.Add(typeof(T));
        return this;
    }

    public IFilterRulesBuilder ExcludeTypes(params Type[] types)
    {
        foreach (var type in types)
            configuration.Types.Add(type);
        return this;
    }

    public IFilterRulesBuilder ExcludeTypesByName(params string[] typeNames)
    {
        foreach (var name in typeNames)
            configuration.ExcludedTypeNames.Add(name);
        return this;
    }

    public IFilterRulesBuilder MatchTypes(string pattern)
    {
        configuration.Exports.Add(new(pattern));
        return this;
    }

    public IFilterRulesBuilder MatchTypes(Func<Type, bool> predicate)
    {
        configuration.Filters.Add(predicate);
        return this;
    }

    /// <summary>
    /// Namespace patterns go to NamespacePatterns, while type name patterns go to Exports.
    /// </summary>
    public IFilterRulesBuilder MatchNamespaces(string pattern)
    {
        configuration.NamespacePatterns.Add(new(pattern));
        return this;
        }
    }
