/*
 * Fluent methods that append patterns, mappings and predicates to one TypeRule, which TypeFilter
 * later reads. Pattern entries decide selection, while mapping entries are not read by TypeFilter.
 */
using System;
using App.Contracts;
using App.Reflection.Proxies;
using App.Sync;

namespace App.OpenApi;

/// <summary>
/// Implementation of IFilterBuilder that fills a type rule with patterns, mappings and predicates.
/// </summary>
internal class TypeRuleBuilder(TypeRule rule) : IFilterBuilder
{
    private readonly TypeRule rule = rule;

    public IFilterBuilder AddTypePattern(string typePattern)
    {
        rule.TypeNamePatterns.Add(new NamedEntry(typePattern));
        return this;
    }

    /// <summary>
    /// A mapping adds its pattern as well, so the type is both selected and mapped. AddTypeRename
    /// records only the mapping and does not affect selection, and the namespace methods follow the
    /// same split.
    /// </summary>
    public IFilterBuilder AddTypeMapping(string typePattern, string typeFullName)
    {
        rule.TypeNamePatterns.Add(new NamedEntry(typePattern));
        rule.TypeMappings.Add(new PathEntry(typePattern, typeFullName));
        return this;
    }

    public IFilterBuilder AddTypePredicate(Func<Type, bool> predicate)
    {
        rule.Predicates.Add(predicate);
        return this;
    }

    public IFilterBuilder AddTypeRename(string typePattern, string typeFullName)
    {
        rule.TypeMappings.Add(new PathEntry(typePattern, typeFullName));
        return this;
    }

    public IFilterBuilder AddNamespacePattern(string namespacePattern)
    {
        rule.NamespacePatterns.Add(new NamedEntry(namespacePattern));
        return this;
    }

    public IFilterBuilder AddNamespaceMapping(string namespacePattern, string typeFullName)
    {
        rule.NamespacePatterns.Add(new NamedEntry(namespacePattern));
        rule.NamespaceMappings.Add(new PathEntry(namespacePattern, typeFullName));
        return this;
    }

    public IFilterBuilder AddNamespaceRename(string namespacePattern, string typeFullName)
    {
        rule.NamespaceMappings.Add(new PathEntry(namespacePattern, typeFullName));
        return this;
    }

    /// <summary>
    /// The rule keeps a single Predicate, so a later call replaces an earlier one, and once it is
    /// set TypeFilter runs this rule in its first pass. The method returns void, so it ends a
    /// chain.
    /// </summary>
    public void SetPredicate(Func<Type, bool> predicate)
    {
        rule.Predicate = predicate;
    }
}
