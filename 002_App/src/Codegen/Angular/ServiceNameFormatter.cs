/*
 * Derives service class names, service file names and method names from API tags and operations,
 * and summarises a group of operations into a CodeSettings record. ServiceTypeName and
 * ServiceFileName share NormalizeTag, then apply PascalCase or kebab-case and add a "Service" or
 * ".service" suffix. OperationName camel-cases the operation id, or builds a name from the method
 * and path when there is no id. BuildServiceDefinition runs independent scans over the same
 * operation list, each a private helper, to fill the record's flags, counts and lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Abstractions;
using Codegen.Core;
using ParamKind = Abstractions.ParamKind;

namespace Codegen.Angular
{
    internal class ServiceNameFormatter : IEnumerableTypeBuilder
    {
        public string ServiceTypeName(string serviceTag, GeneratorOptions options)
        {
            if (string.IsNullOrWhiteSpace(serviceTag))
            {
                throw new ArgumentException("Service tag cannot be null or empty", nameof(serviceTag));
            }

            // With "User Admin (v2)", normalisation gives "UserAdminv2", so the type is
            // "UserAdminv2Service" and the file is "user-adminv2.service".
            string normalizedTag = NormalizeTag(serviceTag);

            string serviceName = ToPascalCase(normalizedTag);

            return AppendServiceSuffix(serviceName);
        }

        public string ServiceFileName(string serviceTag, GeneratorOptions options)
        {
            if (string.IsNullOrWhiteSpace(serviceTag))
            {
                throw new ArgumentException("Service tag cannot be null or empty", nameof(serviceTag));
            }

            string normalizedTag = NormalizeTag(serviceTag);

            string fileName = ToKebabCase(normalizedTag);

            return AppendServiceFileSuffix(fileName);
        }

        public string OperationName(IOperation operation, GeneratorOptions options)
        {
            if (operation == null)
            {
                throw new ArgumentNullException(nameof(operation));
            }

            // A missing id yields a name built from the HTTP method and the last path segment,
            // e.g. GET "/users/{id}" gives "getId".
            if (string.IsNullOrWhiteSpace(operation.GetOperationId()))
            {
                return BuildFallbackOperationName(operation);
            }

            // When a name formatter is set, the id is returned unchanged, without camel-casing or
            // the digit guard.
            if (options?.NameFormatter != null)
            {
                return operation.GetOperationId();
            }

            // Separators split words, so "get_user-by id" becomes "getUserById". An id starting
            // with a digit gets an underscore prefix, so "2fa_verify" becomes "_2faVerify".
            string functionName = ToCamelCase(operation.GetOperationId());

            if (!string.IsNullOrEmpty(functionName) && char.IsDigit(functionName[0]))
            {
                functionName = "_" + functionName;
            }

            return functionName;
        }

        public CodeSettings BuildServiceDefinition(IEnumerable<IOperation> operations)
        {
            if (operations == null)
            {
                throw new ArgumentNullException(nameof(operations));
            }

            List<IOperation> list = operations.ToList();

            // An empty list returns a record with only name and description set, so the count and
            // flags keep whatever CodeSettings starts with.
            if (!list.Any())
            {
                CodeSettings emptyInfo = new CodeSettings();
                emptyInfo.SetName("Empty");
                emptyInfo.SetDescription("Service with no operations");
                return emptyInfo;
            }

            // The record is named after the first operation's tag only; GetTags collects the other
            // operations' tags separately.
            string baseClassName = list.First().GetTag() ?? "Unknown";

            CodeSettings info = new CodeSettings();
            info.SetName(baseClassName);
            info.SetDescription(BuildDescription(list));
            info.SetOperationCount(list.Count);
            info.SetHasUnionTypes(HasUnionTypes(list));
            info.SetUsesHttpOptions(RequiresHttpOptions(list));
            info.SetTags(GetTags(list));
            info.SetHasAuthentication(HasAuthentication(list));
            info.SetHttpMethods(GetHttpMethods(list));
            info.SetHasFileUpload(HasFileUpload(list));
            info.SetHasRequestBody(HasRequestBody(list));

            return info;
        }

        /// <summary>
        /// Folds a parenthesised qualifier into the name, then strips every hyphen, underscore and
        /// space. A leading "(" or a ")" before "(" makes it drop just the parentheses, and empty
        /// parentheses as in "Users ()" leave "Users".
        /// </summary>
        private string NormalizeTag(string tag)
        {
            string result = tag.Trim();

            if (result.Contains('(') && result.Contains(')'))
            {
                int openParenthesis = result.IndexOf('(');
                int closeParenthesis = result.IndexOf(')');

                if (openParenthesis > 0 && closeParenthesis > openParenthesis)
                {
                    string basePart = result.Substring(0, openParenthesis);
                    string qualifierPart = result.Substring(openParenthesis + 1, closeParenthesis - openParenthesis - 1);

                    if (!string.IsNullOrWhiteSpace(qualifierPart))
                    {
                        result = basePart + "-" + qualifierPart;
                    }
                    else
                    {
                        result = basePart;
                    }
                }
                else
                {
                    result = result.Replace("(", "").Replace(")", "");
                }
            }

            return result.Replace("-", "").Replace("_", "").Replace(" ", "");
        }

        private string ToPascalCase(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // The split branch only applies to input that still has separators. Tags reach here
            // already stripped by NormalizeTag, so for them only the first letter is raised.
            if (value.Contains('-') || value.Contains('_') || value.Contains(' '))
            {
                string[] parts = value.Split(new[] { '-', '_', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                return string.Join("", parts.Select(part => char.ToUpperInvariant(part[0]) + (part.Length > 1 ? part.Substring(1).ToLowerInvariant() : "")));
            }

            return char.ToUpperInvariant(value[0]) + (value.Length > 1 ? value.Substring(1) : "");
        }

        private string ToCamelCase(string value)
        {
            string pascalCase = ToPascalCase(value);

            if (string.IsNullOrEmpty(pascalCase))
            {
                return pascalCase;
            }

            return char.ToLowerInvariant(pascalCase[0]) + (pascalCase.Length > 1 ? pascalCase.Substring(1) : "");
        }

        /// <summary>
        /// Inserts a hyphen before every upper-case letter except the first, so "UserAdmin" gives
        /// "user-admin" and consecutive capitals such as "API" give "a-p-i".
        /// </summary>
        private string ToKebabCase(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            string result = "";

            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];

                if (char.IsUpper(c) && i > 0)
                {
                    result += "-";
                }

                result += char.ToLowerInvariant(c);
            }

            return result;
        }

        /// <summary>
        /// The suffix check ignores case, so a tag already ending in "service" is not doubled.
        /// </summary>
        private string AppendServiceSuffix(string name)
        {
            if (!name.EndsWith("Service", StringComparison.OrdinalIgnoreCase))
            {
                return name + "Service";
            }

            return name;
        }

        private string AppendServiceFileSuffix(string name)
        {
            if (!name.EndsWith(".service", StringComparison.OrdinalIgnoreCase))
            {
                return name + ".service";
            }

            return name;
        }

        private string BuildFallbackOperationName(IOperation operation)
        {
            // A null method becomes "request", and with no path segments the suffix is "Resource",
            // giving e.g. "getResource". Braces are removed from the last segment before
            // PascalCase.
            string lower = operation.GetMethod()?.ToLowerInvariant() ?? "request";

            string[] segments = operation.GetPath()?.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries) ?? new string[0];

            if (segments.Length != 0)
            {
                string last = segments.Last().Replace("{", "").Replace("}", "");

                return lower + ToPascalCase(last);
            }

            return lower + "Resource";
        }

        private string BuildDescription(List<IOperation> operations)
        {
            // Verbs are counted as written, without case folding. Two GET calls and one POST on
            // tag "Users" give "Service for Users operations with 3 methods using 2 HTTP verbs".
            int count = operations.Select(x => x.GetMethod()).Distinct()
                .Count();
            string arg = operations.First()
                .GetTag()
                                 ?? "Unknown";

            return $"Service for {arg} operations with {operations.Count} methods using {count} HTTP verbs";
        }

        /// <summary>
        /// True when any parameter, return or request body has a type name containing " | ".
        /// Parameters and returns count only when they have no schema or CLR type, while a request
        /// body's name alone decides.
        /// </summary>
        private bool HasUnionTypes(List<IOperation> operations)
        {
            return operations.Any(x =>
                x.GetParameters().Any(y => IsUnionType(y))
                || IsUnionType(x.GetReturn()) ||
                (x.RequestBody != null && IsUnionType(x.RequestBody)));
        }

        private bool IsUnionType(IParameter parameter)
        {
            return !string.IsNullOrEmpty(parameter.TypeName)
                   && parameter.GetSchema() == null
                   && parameter.GetClrType() == null
                   && parameter.TypeName.Contains(" | ");
        }

        private bool IsUnionType(IOperationReturn operationReturn)
        {
            return !string.IsNullOrEmpty(operationReturn.GetTypeName())
                   && operationReturn.GetSchema() == null
                   && operationReturn.GetClrType() == null
                   && operationReturn.GetTypeName().Contains(" | ");
        }

        private bool IsUnionType(ResponseModel model)
        {
            return !string.IsNullOrEmpty(model.TypeName)
                   && model.TypeName.Contains(" | ");
        }

        private bool RequiresHttpOptions(List<IOperation> operations)
        {
            // Options are needed for any service with more than one operation, any header
            // parameter, or any method other than the exact, case-sensitive string "GET".
            return operations.Count > 1
                   || operations.Any(x => x.GetParameters().Any(y => y.GetLocation() == ParamKind.Header))
                   || operations.Any(x => x.GetMethod() != "GET");
        }

        private string[] GetTags(List<IOperation> operations)
        {
            return operations.Where(x => !string.IsNullOrEmpty(x.GetTag()))
                .Select(x => x.GetTag())
                .Distinct()
                .ToArray();
        }

        private bool HasAuthentication(List<IOperation> operations)
        {
            // Looks only at header parameters whose name contains "auth" or "token", ignoring
            // case, e.g. "Authorization" or "X-Api-Token".
            return operations.Any(x => x.GetParameters()
                .Any(y => y.GetLocation() == ParamKind.Header &&
                          (y.Name
                               .IndexOf("authorization",
                                   StringComparison.OrdinalIgnoreCase) >= 0 ||
                           y.Name
                               .IndexOf("auth",
                                   StringComparison.OrdinalIgnoreCase) >= 0 ||
                           y.Name
                               .IndexOf("token",
                                   StringComparison.OrdinalIgnoreCase) >= 0)));
        }

        private string[] GetHttpMethods(List<IOperation> operations)
        {
            // Empty or null methods are skipped and the rest are upper-cased before
            // de-duplication, so "get" and "GET" give one entry.
            return operations.Where(x => !string.IsNullOrEmpty(x.GetMethod()))
                .Select(x => x.GetMethod().ToUpperInvariant())
                .Distinct()
                .ToArray();
        }

        private bool HasFileUpload(List<IOperation> operations)
        {
            // A null type name makes both ?. checks yield null, which compares false, so such
            // parameters never count. A match on "File" or "multipart" ignores case, e.g.
            // "IFormFile".
            return operations.Any(x => x.GetParameters()
                .Any(y => y.TypeName
                              ?.IndexOf("File",
                                  StringComparison.OrdinalIgnoreCase) >= 0 ||
                          y.TypeName
                              ?.IndexOf("multipart",
                                  StringComparison.OrdinalIgnoreCase) >= 0));
        }

        private bool HasRequestBody(List<IOperation> operations)
        {
            // A request body counts only when it names a type; a body with an empty type name is
            // treated as absent.
            return operations.Any(x => x.RequestBody != null &&
                   !string.IsNullOrEmpty(x.RequestBody.TypeName));
        }
    }
}
