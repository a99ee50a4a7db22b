/*
 * Turns an operation's route template into text for a template literal. Each path placeholder and
 * each name=@name style binding is replaced with an ${...} expression that names the generated
 * variable. RewritePathTemplate first decides how arguments are addressed, then makes two passes
 * over the same string. In the first, path-located parameters rewrite brace placeholders; in the
 * second, every parameter rewrites the three binding forms. BodyParameterHelper.EnsureNames runs
 * on each parameter before its names are read.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Codegen.Core;
using ParamKind = Abstractions.ParamKind;

namespace Codegen.Angular
{
    internal class PathTemplateRewriter : ITypeNamer
    {
        public string RewritePathTemplate(IOperation operation, GeneratorOptions options, ParametersParseResult settings)
        {
            if (operation == null)
            {
                throw new ArgumentNullException(nameof(operation));
            }

            string path = operation.GetPath()
                          ?? "";

            // This is only true when the options prefix is on and no parameter is required;
            // arguments then use "options?." instead of "options.".
            bool allOptional = false;

            if (settings.GetUseOptionsPrefix() && operation.GetParameters() != null)
            {
                allOptional = operation.GetParameters()
                    .All(x => !x.IsRequired());
            }

            string result = path;

            if (operation.GetParameters() != null)
            {
                foreach (var item in operation.GetParameters()
                             .Where(x => x.GetLocation() == ParamKind.Path))
                {
                    BodyParameterHelper.EnsureNames(item);

                    string value = item.GetOriginalName()
                                    ?? item.Name;

                    // These cover a constrained, an optional and a plain placeholder, matched
                    // ignoring case. With item "id", variable "userId" and no options prefix,
                    // "/users/{id:int}" becomes "/users/${userId}".
                    string[] patterns =
                    {
                        "{" + value + ":.*?}", "{" + value + "\\?}", "{" + value + "}",
                    };

                    foreach (string pattern in patterns)
                    {
                        string variableName = item.VariableName;

                        string argument = settings.GetUseOptionsPrefix()
                            ? allOptional ? $"options?.{variableName}"
                            : "options."
                              + variableName
                            : variableName;

                        result = Regex.Replace(result, pattern, "${" + argument + "}", RegexOptions.IgnoreCase);
                    }
                }

                // This pass covers parameters of every location, so "q=@q", "q='@q'" and "q={q}"
                // all get the same argument text. The name is regex-escaped, and the quoted form
                // keeps its quotes.
                foreach (var parameter in operation.GetParameters())
                {
                    BodyParameterHelper.EnsureNames(parameter);

                    string parameterName = parameter.GetOriginalName()
                                    ?? parameter.Name;

                    string variableName = parameter.VariableName;

                    string argument = settings.GetUseOptionsPrefix()
                        ? allOptional ? $"options?.{variableName}"
                        : "options."
                          + variableName
                        : variableName;

                    string escapedName = Regex.Escape(parameterName);

                    result = Regex.Replace(result, escapedName + "='@" + escapedName + "'", parameterName + "='${" + argument + "}'",
                        RegexOptions.IgnoreCase);

                    result = Regex.Replace(result, escapedName + "=@" + escapedName, parameterName + "=${" + argument + "}",
                        RegexOptions.IgnoreCase);

                    result = Regex.Replace(result, escapedName + "={" + escapedName + "}", parameterName + "=${" + argument + "}",
                        RegexOptions.IgnoreCase);
                }
            }

            return result;
        }
    }
}
