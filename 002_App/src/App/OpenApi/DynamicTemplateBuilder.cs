/*
 * Registers templates for the types that match a caller's predicate. Each call creates a
 * ScanOptions, hands it to the caller's configure callback through a TemplateRuleBuilder, and then
 * appends it to the engine options' Aliases list. Every TemplateRuleBuilder method passes its
 * delegate to one ScanOptions method and returns itself, so calls can be chained.
 */
using System;
using System.Collections.Generic;
using App.Contracts;
using App.Reflection.Proxies;
using EvteNia.TypeScript.Options.Fluent;

namespace App.OpenApi;

/// <summary>
/// Implementation of IDynamicTemplateBuilder that registers dynamic class templates.
/// </summary>
internal class DynamicTemplateBuilder(IEngineOptions configuration) : IDynamicTemplateBuilder
{
    private readonly IEngineOptions configuration = configuration ?? throw new ArgumentNullException("configuration");

    public IDynamicTemplateBuilder RegisterTemplate(Func<Type, bool> appliesTo, Action<IMemberOptionsBuilder> configure)
    {
        if (appliesTo == null) throw new ArgumentNullException("appliesTo");

        var dynamicTemplate = new ScanOptions();
        dynamicTemplate.Mappings(appliesTo);

        var builder = new TemplateRuleBuilder(dynamicTemplate);
        // configure is optional, and when it is null the template holds only the applicability
        // predicate. The callback runs before the template is added, so Aliases receives the
        // configured object.
        configure?.Invoke(builder);

        configuration.Aliases.Add(dynamicTemplate);
        return this;
    }

    /// <summary>
    /// Several overloads share a name and differ only in the delegate's return type, so the
    /// compiler picks one from what the passed lambda returns. For example, a lambda returning a
    /// string binds to the Func&lt;Type, string&gt; version.
    /// </summary>
    private class TemplateRuleBuilder(ScanOptions template) : IMemberOptionsBuilder
    {
        private readonly ScanOptions template = template;

        public IMemberOptionsBuilder SetConstructorSignatures(Func<Type, IEnumerable<string>> imports)
        {
            template.Mappings(imports);
            return this;
        }

        public IMemberOptionsBuilder SetFolder(Func<Type, IEnumerable<string>> overload)
        {
            template.ExcludedNamespaces(overload);
            return this;
        }

        public IMemberOptionsBuilder SetConstructorSignatures(Func<Type, IEnumerable<ElementMetadata>> fields)
        {
            template.Mappings(fields);
            return this;
        }

        public IMemberOptionsBuilder SetConstructorSignatures(Func<Type, string> body)
        {
            template.Mappings(body);
            return this;
        }

        public IMemberOptionsBuilder SetFolder(Func<Type, string> extend)
        {
            template.ExcludedNamespaces(extend);
            return this;
        }

        public IMemberOptionsBuilder SetExtension(Func<Type, string> heading)
        {
            template.ClassNameSelector(heading);
            return this;
        }

        public IMemberOptionsBuilder SetSuffix(Func<Type, string> tail)
        {
            template.OutputPath(tail);
            return this;
        }

        public IMemberOptionsBuilder SetConstructorSignatures(Func<Type, OutputCasing> condition)
        {
            template.Mappings(condition);
            return this;
        }
    }
}
