/*
 * Turns raw operation identifiers into method names, service class names and service file names
 * for generated Angular services. A method name comes from the formatter in the options when one
 * is set. Otherwise a fixed pipeline removes the service prefix from the raw name, camel-cases
 * what is left and strips characters that identifiers cannot hold. Every method name then goes
 * through a de-duplication step that records it in the caller's set, so one set has to be shared
 * across all operations placed on the same class. Class names and file names share the same
 * handling of a parenthesised part before they are cased.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Codegen.Core;

namespace Codegen.Angular
{
    /// <summary>
    /// Resolves operation method names, service class names and service file names.
    /// </summary>
    internal class OperationNameResolver : IFileNameBuilder
    {
        public string ResolveOperationName(IOperation operation, HashSet<string> usedOperationNames, string serviceName, IEnumerable<IOperation> allOperations, GeneratorOptions options)
        {
            // The formatter sees the current operation, the service and every operation passed in.
            // A null, empty or whitespace result falls through to the built-in naming instead of
            // being used.
            if (options.NameFormatter != null)
            {
                var currentOperation = new OperationModel(operation);
                var serviceClass = new ServiceClass(serviceName);
                var operationsInGroup = allOperations.Select(o => new OperationModel(o)).ToList();
                var context = new OperationContext(currentOperation, serviceClass, operationsInGroup);
                var transformed = options.NameFormatter(context);
                if (!string.IsNullOrWhiteSpace(transformed))
                {
                    return GetUniqueOperationName(transformed, usedOperationNames);
                }
            }

            var methodName = ResolveMethodName(operation, serviceName, options);

            // Both paths end in the uniqueness step, so a name from the formatter cannot clash
            // with one already taken either.
            return GetUniqueOperationName(methodName, usedOperationNames);
        }

        public string ResolveMethodName(IOperation operation, string serviceName, GeneratorOptions options)
        {
            var operationName = ExtractOperationName(operation.GetRawOperationName(), serviceName, options);
            var camelCase = ToCamelCaseFromWords(operationName);
            return SanitizeIdentifier(camelCase);
        }

        public string ExtractOperationName(string rawOperationName, string serviceName, GeneratorOptions options)
        {
            if (string.IsNullOrEmpty(rawOperationName))
            {
                return "execute";
            }

            // Splitting on dots, underscores and hyphens gives the words of the raw name. A name
            // made only of separators, such as "..", yields no segments and is returned unchanged;
            // sanitising later turns it into "execute".
            var segments = rawOperationName.Split(new[] { '.', '_', '-' }, StringSplitOptions.RemoveEmptyEntries);
            if (segments.Length == 0)
            {
                return rawOperationName;
            }

            var servicePrefixes = new List<string>();
            if (!string.IsNullOrEmpty(serviceName))
            {
                // Prefixes are compared in lowercase with punctuation removed. A trailing
                // "service" or "controller" adds a second, shorter form, so "UserService" gives
                // "userservice" and "user".
                var lowerService = serviceName.ToLowerInvariant();
                servicePrefixes.Add(Regex.Replace(lowerService, "[^a-z0-9]", ""));
                if (lowerService.EndsWith("service"))
                {
                    var withoutService = lowerService.Substring(0, lowerService.Length - 7);
                    servicePrefixes.Add(Regex.Replace(withoutService, "[^a-z0-9]", ""));
                }
                if (lowerService.EndsWith("controller"))
                {
                    var withoutController = lowerService.Substring(0, lowerService.Length - 10);
                    servicePrefixes.Add(Regex.Replace(withoutController, "[^a-z0-9]", ""));
                }
            }

            var skipCount = 0;
            if (servicePrefixes.Any())
            {
                for (var i = 0; i < segments.Length; i++)
                {
                    var segment = Regex.Replace(segments[i].ToLowerInvariant(), "[^a-z0-9]", "");
                    // Only the first matching segment counts, and it is dropped together with
                    // every segment before it. For "UserService_getById" with service
                    // "UserService", segment 0 normalises to "userservice", skipCount becomes 1
                    // and "getById" is returned. A segment that only starts with a prefix, such as
                    // "users" against "user", also matches.
                    if (servicePrefixes.Contains(segment) || servicePrefixes.Any(prefix => !string.IsNullOrEmpty(prefix) && segment.StartsWith(prefix)))
                    {
                        skipCount = i + 1;
                        break;
                    }
                }
            }

            var remaining = segments.Skip(skipCount).ToArray();
            // When the matched segment was the last one, nothing remains, so the last segment is
            // kept rather than returning an empty name.
            if (remaining.Length == 0)
            {
                return segments[segments.Length - 1];
            }

            if (remaining.Length == 1)
            {
                return remaining[0];
            }

            // Later segments are appended with their first letter capitalised and the rest
            // untouched, so "users.list_all" with service "users" becomes "listAll".
            var result = remaining[0];
            for (var i = 1; i < remaining.Length; i++)
            {
                result += char.ToUpperInvariant(remaining[i][0]) + remaining[i].Substring(1);
            }

            return result;
        }

        public string ServiceClassName(string rawOperationName, GeneratorOptions options)
        {
            var opName = rawOperationName;

            // A parenthesised part is folded in with a hyphen, so "Orders(v2)" becomes "Orders-v2"
            // and then "OrdersV2Service". Empty parentheses are dropped, and anything after the
            // first closing parenthesis is lost. When the opening parenthesis is at index 0, or no
            // closing one follows it, the parentheses are simply removed.
            if (opName.Contains('(') && opName.Contains(')'))
            {
                var firstParen = opName.IndexOf('(');
                var lastParen = opName.IndexOf(')');
                if (firstParen > 0 && lastParen > firstParen)
                {
                    var beforeParen = opName.Substring(0, firstParen);
                    var insideParen = opName.Substring(firstParen + 1, lastParen - firstParen - 1);
                    if (!string.IsNullOrWhiteSpace(insideParen))
                    {
                        opName = beforeParen + "-" + insideParen;
                    }
                    else
                    {
                        opName = beforeParen;
                    }
                }
                else
                {
                    opName = opName.Replace("(", "").Replace(")", "");
                }
            }

            var pascalCase = ToPascalCase(opName);

            // The suffix is added only when it is missing, so "UserService" is not doubled. A
            // leading digit then gets an underscore so the class name starts like an identifier.
            if (!pascalCase.EndsWith("Service"))
            {
                pascalCase = pascalCase + "Service";
            }

            if (!string.IsNullOrEmpty(pascalCase) && char.IsDigit(pascalCase[0]))
            {
                pascalCase = "_" + pascalCase;
            }

            return pascalCase;
        }

        public string ServiceDocumentName(string rawOperationName, GeneratorOptions options)
        {
            var opName = rawOperationName;

            // This parenthesis handling mirrors ServiceClassName, so the file name and the class
            // name of a service come from the same normalised text.
            if (opName.Contains('(') && opName.Contains(')'))
            {
                var firstParen = opName.IndexOf('(');
                var lastParen = opName.IndexOf(')');
                if (firstParen > 0 && lastParen > firstParen)
                {
                    var beforeParen = opName.Substring(0, firstParen);
                    var insideParen = opName.Substring(firstParen + 1, lastParen - firstParen - 1);
                    if (!string.IsNullOrWhiteSpace(insideParen))
                    {
                        opName = beforeParen + "-" + insideParen;
                    }
                    else
                    {
                        opName = beforeParen;
                    }
                }
                else
                {
                    opName = opName.Replace("(", "").Replace(")", "");
                }
            }

            return KebabCaseConverter.ToKebabCase(opName) + ".service";
        }

        private string GetUniqueOperationName(string opName, HashSet<string> usedOperationNames)
        {
            // A clashing name gets a numeric suffix starting at 2, so a second "get" becomes
            // "get2" and a third becomes "get3". The chosen name is added to the set so later
            // calls see it.
            if (!usedOperationNames.Contains(opName))
            {
                usedOperationNames.Add(opName);
                return opName;
            }
            var suffix = 2;
            string newName;
            do
            {
                newName = $"{opName}{suffix}";
                suffix++;
            } while (usedOperationNames.Contains(newName));
            usedOperationNames.Add(newName);
            return newName;
        }

        private string SanitizeIdentifier(string identifier)
        {
            if (string.IsNullOrEmpty(identifier))
            {
                return "execute";
            }

            // Everything outside ASCII letters, digits and underscore is removed, including "$"
            // and non-ASCII letters.
            var safe = Regex.Replace(identifier, @"[^a-zA-Z0-9_]", "");
            if (safe.Length == 0)
            {
                return "execute";
            }

            // An identifier that starts with a digit after stripping gets a leading underscore, so
            // "2fa" becomes "_2fa". An input made only of removed characters has already fallen
            // back to the default name above.
            if (!char.IsLetter(safe[0]) && safe[0] != '_')
            {
                safe = "_" + safe;
            }

            return safe;
        }

        private string ToCamelCaseFromWords(string identifier)
        {
            if (string.IsNullOrEmpty(identifier))
            {
                return identifier;
            }

            // Any run of non-alphanumeric characters separates words, and empty pieces from
            // leading or trailing separators are discarded.
            var parts = Regex.Split(identifier, @"[^a-zA-Z0-9]+")
                .Where(p => !string.IsNullOrEmpty(p))
                .ToArray();

            if (parts.Length == 0)
            {
                return identifier;
            }

            // A single word keeps its inner capitals. "getById" stays as is, "GetById" becomes
            // "getById", and an all-capitals word such as "ID" is lowered whole. Digits are not
            // capitals, so "ID2" becomes "iD2".
            if (parts.Length == 1)
            {
                var part = parts[0];

                if (char.IsLower(part[0]))
                {
                    if (part.Any(char.IsUpper))
                    {
                        return part;
                    }
                }

                if (char.IsUpper(part[0]))
                {
                    if (part.Length > 1 && part.All(char.IsUpper))
                    {
                        return part.ToLowerInvariant();
                    }

                    return char.ToLowerInvariant(part[0]) + part.Substring(1);
                }

                return part;
            }

            // With several words, the first is lowered whole and each later one is capitalised
            // with the rest lowered, so "GET all USERS" gives "getAllUsers". Capitals inside later
            // words are not kept.
            var result = parts[0].ToLowerInvariant();
            for (var i = 1; i < parts.Length; i++)
            {
                if (!string.IsNullOrEmpty(parts[i]))
                {
                    result += char.ToUpperInvariant(parts[i][0]) + parts[i].Substring(1).ToLowerInvariant();
                }
            }

            return result;
        }

        private string ToPascalCase(string identifier)
        {
            // Pascal case reuses the camel-case rules and only raises the first character.
            var camelCase = ToCamelCaseFromWords(identifier);
            if (string.IsNullOrEmpty(camelCase))
            {
                return camelCase;
            }

            return char.ToUpperInvariant(camelCase[0]) + camelCase.Substring(1);
        }
    }
}
