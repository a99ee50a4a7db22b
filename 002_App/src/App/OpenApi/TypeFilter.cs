/*
 * Chooses which types to generate from the configured TypeRules in two passes. Rules with a
 * Predicate run first, in order. Each one claims the remaining types its Predicate accepts,
 * removes them from later passes, and keeps those that also pass its own patterns and predicates,
 * or all of them if it has none. Rules without a Predicate are then pooled into one shared set of
 * patterns and predicates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using App.Contracts;
using App.Reflection.Proxies;

namespace App.OpenApi;

/// <summary>
/// Selects the types to generate according to the configured type rules.
/// </summary>
internal class TypeFilter(IEngineOptions configuration) : ITypeFilterList
{
    private readonly IEngineOptions configuration = configuration;

    public List<Type> FilterTypes(List<Type> types)
    {
        var selected = new List<Type>();

        foreach (var rule in configuration.Rules.Where(r => r.Predicate != null))
        {
            var matched = types.Where(t => rule.Predicate(t)).ToList();
            // Claimed types that fail the rule's patterns are dropped here and are not checked by
            // any later rule.
            types = types.Where(t => !matched.Contains(t)).ToList();

            var accepted = rule.TypeNamePatterns.Any() || rule.Predicates.Any() || rule.NamespacePatterns.Any()
                ? matched.Where(t => MatchesRules(rule, t)).ToList()
                : matched;
            selected.AddRange(accepted);
        }

        var rulesWithoutPredicate = configuration.Rules.Where(r => r.Predicate == null).ToList();
        var nameRules = rulesWithoutPredicate.SelectMany(r => r.TypeNamePatterns).ToList();
        var namespaceRules = rulesWithoutPredicate.SelectMany(r => r.NamespacePatterns).ToList();
        var predicates = rulesWithoutPredicate.SelectMany(r => r.Predicates).ToList();

        var hasRules = nameRules.Any() || namespaceRules.Any() || predicates.Any();
        if (hasRules)
        {
            var matches = types.Where(t => IsSelected(t, nameRules, namespaceRules, predicates)).ToList();
            selected.AddRange(matches);
        }

        // With no pooled rules, every unclaimed type passes and is placed before the claimed ones.
        // For example, types [A, B, C] and one rule whose Predicate accepts only A give [B, C, A].
        if (!hasRules)
            return types.Concat(selected).ToList();

        return selected;
    }

    private bool IsSelected(Type type, List<NamedEntry> nameRules, List<NamedEntry> namespaceRules, List<Func<Type, bool>> predicates)
    {
        // Regex.Match is unanchored, so pattern "Dto" matches "UserDto". The raw-name check is
        // skipped for types with no namespace, but the arity-stripped check still runs.
        return nameRules.Any(r => type.Namespace != null && Regex.Match(type.Name, r.Name).Success)
               || namespaceRules.Any(r => type.Namespace != null && Regex.Match(type.Namespace, r.Name).Success)
               || nameRules.Any(r => Regex.Match(StripGenericArity(type.Name), r.Name).Success)
               || MatchesAnyPredicate(predicates, type);
    }

    private bool MatchesRules(TypeRule rule, Type type)
    {
        return rule.NamespacePatterns.Any(r => type.Namespace != null && Regex.Match(type.Namespace, r.Name).Success)
               || rule.TypeNamePatterns.Any(r => Regex.Match(StripGenericArity(type.Name), r.Name).Success)
               || MatchesAnyPredicate(rule.Predicates, type);
    }

    private bool MatchesAnyPredicate(List<Func<Type, bool>> predicates, Type type)
    {
        // Only the pooled and per-rule predicates see the unwrapped type; a rule's main Predicate
        // is called with the type as given.
        var target = type is WrappedType wrapped ? wrapped.Inner : type;
        return predicates.Any(predicate => predicate(target));
    }

    /// <summary>
    /// "Dictionary`2" becomes "Dictionary", and names without a backtick are returned unchanged.
    /// </summary>
    private static string StripGenericArity(string name)
    {
        var index = name.IndexOf('`');
        if (index <= -1)
            return name;
        return name.Substring(0, index);
    }
}
