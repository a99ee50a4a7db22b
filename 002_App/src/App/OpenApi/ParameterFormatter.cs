/*
 * Turns the members returned by the overload provider into a comma-separated TypeScript parameter
 * text whose types are left as numbered placeholders, and returns that text with the list of
 * parameter types. Entries are sorted with required parameters first, and because OrderBy is
 * stable, the original order is kept within each group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using App.Reflection.Proxies;

namespace App.OpenApi;

/// <summary>
/// Implementation of ISignatureSource that builds TypeScript constructor parameter lists.
/// </summary>
internal class ParameterFormatter(IOverloadProvider typeAnalyzer) : ISignatureSource
{
    private readonly IOverloadProvider typeAnalyzer = typeAnalyzer;

    public Tuple<string, IEnumerable<Type>> DescribeParameters(Type type)
    {
        var results = new StringBuilder();
        var dependencies = new List<Type>();

        var constructorParameters = typeAnalyzer.BuildMembers(type)
            .OrderBy(p => p.IsOptional).ToArray();

        for (var i = 0; i < constructorParameters.Length; i++)
        {
            var parameter = constructorParameters[i];

            var optional = parameter.IsOptional ? "?" : string.Empty;
            // dependencies is filled in the sorted order, so its index i is the type for
            // placeholder {i}.
            dependencies.Add(parameter.ParameterType);

            var parameterPrefix = string.IsNullOrEmpty(parameter.Name) ? string.Empty : " ";
            var modifiers = parameter.Modifiers.Any()
                ? string.Join(" ", parameter.Modifiers) + " "
                : string.Empty;

            // For example, no modifiers, name "id", a null default, a required parameter and index
            // 0 give "id : {0}".
            results.Append(string.Format("{0}{1}{2}{3}{4}: {{{5}}}",
                modifiers,
                parameter.Name,
                parameterPrefix,
                parameter.DefaultValue,
                optional,
                i));

            if (i + 1 < constructorParameters.Length && constructorParameters.Length > 1)
                results.Append(", ");
        }

        return new Tuple<string, IEnumerable<Type>>(results.ToString(), dependencies);
    }
}
