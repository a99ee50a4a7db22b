/*
 * Builds JSDoc comment blocks as strings for generated Angular client code, one per service class
 * and one per operation. BuildOperationComment joins a description from BuildDescription,
 * parameter lines from BuildParameterComment (or from AppendOptionsParameters when parameters are
 * grouped into an options object), a line from BuildReturnsComment and an optional deprecation
 * tag. When the model has no text, descriptions are built from the HTTP method and the last path
 * segment. Free text from the model passes through EscapeCommentText. Every member is virtual, so
 * a subclass can override any single step.
 */
#pragma warning disable CS1591
using System;
using System.Linq;
using System.Text;
using Abstractions;
using Codegen.Core;
using ParamKind = Abstractions.ParamKind;

namespace Codegen.Angular;

internal class JsDocGenerator : ITypeExpressionBuilder
{
    private readonly IEnumerableTypeBuilder _metadataProvider;

    public JsDocGenerator(IEnumerableTypeBuilder metadataProvider)
    {
        _metadataProvider = metadataProvider ?? throw new ArgumentNullException(nameof(metadataProvider));
    }

    public virtual string BuildOperationComment(IOperation operation, GeneratorOptions options, ParametersParseResult parametersParseResult)
    {
        if (operation == null || !options.GetEmitDocumentation())
        {
            return string.Empty;
        }

        var jsDoc = new StringBuilder();
        jsDoc.AppendLine("/**");

        // Add method description
        var description = BuildDescription(operation);
        // Only the first line needs this prefix. When a summary and a different description both
        // exist, BuildDescription has already prefixed its later lines.
        jsDoc.AppendLine($" * {description}");

        // Add parameter documentation
        if (operation.GetParameters()?.Any() == true)
        {
            jsDoc.AppendLine(" *");

            // In this form the lines come from the parse result, not from the operation, and each
            // is listed as options.name. Operation parameters that are not in the parse result get
            // no line.
            if (parametersParseResult.GetUseOptionsPrefix())
            {
                AppendOptionsParameters(jsDoc, parametersParseResult);
            }
            else
            {
                foreach (var param in operation.GetParameters())
                {
                    var paramDoc = BuildParameterComment(param);
                    jsDoc.AppendLine($" * {paramDoc}");
                }
            }
        }

        jsDoc.AppendLine(" *");

        // Add return documentation
        var returnDoc = BuildReturnsComment(operation, options);
        jsDoc.AppendLine($" * {returnDoc}");

        // Add deprecation warning if applicable
        if (operation.IsDeprecated())
        {
            jsDoc.AppendLine(" *");
            jsDoc.AppendLine(" * @deprecated");
        }

        jsDoc.Append(" */");

        return jsDoc.ToString();
    }

    /// <summary>
    /// Returns "" for null settings. The first line is the escaped settings description, or
    /// "Service for {name} operations" when that description is blank. Each later line is added
    /// only when its flag is set or its list is non-empty. Example: with authentication on and
    /// methods GET and POST, the block gains "Requires authentication for API access." and
    /// "Supports HTTP methods: GET, POST".
    /// </summary>
    public virtual string BuildServiceComment(CodeSettings settings, GeneratorOptions options, string? frameworkSpecificInfo = null)
    {
        if (settings == null)
        {
            return "";
        }

        var jsDoc = new StringBuilder();
        jsDoc.AppendLine("/**");

        // Service description
        var description = !string.IsNullOrWhiteSpace(settings.GetDescription())
            ? EscapeCommentText(settings.GetDescription())
            : $"Service for {settings.GetName()} operations";

        jsDoc.AppendLine($" * {description}");
        jsDoc.AppendLine(" *");

        // Operations summary
        jsDoc.AppendLine($" * This service provides {settings.GetOperationsCount()} method(s) for interacting with {settings.GetName()} endpoints.");

        if (settings.GetUsesUnionTypes())
        {
            jsDoc.AppendLine(" * Uses union types for enhanced type safety.");
        }

        if (settings.GetRequiresAuthentication())
        {
            jsDoc.AppendLine(" * Requires authentication for API access.");
        }

        if (settings.GetSupportedHttpMethods()?.Any() == true)
        {
            var methods = string.Join(", ", settings.GetSupportedHttpMethods());
            jsDoc.AppendLine($" * Supports HTTP methods: {methods}");
        }

        // Base service information
        if (settings.GetUsesBaseService())
        {
            jsDoc.AppendLine(" *");
            jsDoc.AppendLine(" * Extends BaseApiService for common functionality including:");
            jsDoc.AppendLine(" * - Error handling and retry logic");
            jsDoc.AppendLine(" * - URL building utilities");
            jsDoc.AppendLine(" * - Parameter and header management");
        }

        // Framework-specific documentation
        if (!string.IsNullOrWhiteSpace(frameworkSpecificInfo))
        {
            jsDoc.AppendLine(" *");
            // Splitting on both '\n' and '\r' with RemoveEmptyEntries drops blank lines, and CRLF
            // input produces no empty entries. Each remaining line gets its own " * " prefix.
            foreach (var line in frameworkSpecificInfo.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries))
            {
                jsDoc.AppendLine($" * {line}");
            }
        }

        jsDoc.Append(" */");

        return jsDoc.ToString();
    }

    public virtual string BuildParameterComment(IParameter parameter)
    {
        if (parameter == null)
        {
            return "";
        }

        var paramName = ToCamelCaseIdentifier(parameter.OriginalName);
        var paramType = GetParameterType(parameter);
        var paramDescription = GetParameterDescription(parameter);
        var optionalMarker = parameter.IsRequired() ? "" : " (optional)";

        return $"@param {{{paramType}}} {paramName}{optionalMarker} {paramDescription}";
    }

    public virtual string BuildReturnsComment(IOperation operation, GeneratorOptions options)
    {
        var className = options.GetResponseWrapper();
        if (operation?.GetResult() == null)
        {
            if (className == null)
            {
                return "@returns {any} The API response";
            }
            return $"@returns {{{className}<any>}} {className} with the API response";
        }

        var returnTypeName = GetReturnType(operation.GetResult());
        var returnDescription = BuildReturnDescription(operation, className);

        return !string.IsNullOrWhiteSpace(className)
            ? $"@returns {{{className}<{returnTypeName}>}} {returnDescription}"
            : $"@returns {{{returnTypeName}}} {returnDescription}";
    }

    /// <summary>
    /// The options object itself is always documented as optional, whatever its members require.
    /// Each member line follows the type, name and optional-marker rules of BuildParameterComment.
    /// </summary>
    protected virtual void AppendOptionsParameters(StringBuilder jsDoc, ParametersParseResult parametersResult)
    {
        jsDoc.AppendLine(" * @param {object} options (optional) Query parameters");

        foreach (var queryParam in parametersResult.GetParameters())
        {
            var paramType = GetParameterType(queryParam);
            var paramDescription = GetParameterDescription(queryParam);
            var optionalMarker = queryParam.IsRequired() ? "" : " (optional)";
            var apiParamName = ToCamelCaseIdentifier(queryParam.OriginalName);

            jsDoc.AppendLine($" * @param {{{paramType}}} options.{apiParamName}{optionalMarker} {paramDescription}");
        }
    }

    /// <summary>
    /// The summary is used first, with the description added when it differs from the summary.
    /// Otherwise the description is used alone, and if both are blank a sentence is built from the
    /// method and path. Example: a POST on "/orders/{id}/items" with no text gives "Creates a new
    /// items via the API".
    /// </summary>
    protected virtual string BuildDescription(IOperation operation)
    {
        var jsDoc = new StringBuilder();
        if (!string.IsNullOrWhiteSpace(operation.Summary))
        {
            jsDoc.Append(EscapeCommentText(operation.Summary));

            if (!string.IsNullOrWhiteSpace(operation.Description) && operation.Description != operation.Summary)
            {
                jsDoc.AppendLine();  // Line break
                jsDoc.Append(" *");
                jsDoc.AppendLine();  // Line break
                jsDoc.Append($" * {EscapeCommentText(operation.Description)}");
            }
            return jsDoc.ToString();
        }
        else if (!string.IsNullOrWhiteSpace(operation.Description))
        {
            return EscapeCommentText(operation.Description);
        }

        // Generate description based on HTTP method and path
        var httpMethod = operation.GetMethod()?.ToUpperInvariant() ?? "REQUEST";
        var resourceName = GetResourceName(operation.GetPath());

        var methodDescription = httpMethod switch
        {
            "GET" => $"Retrieves {resourceName} data from the API",
            "POST" => $"Creates a new {resourceName} via the API",
            "PUT" => $"Updates an existing {resourceName} via the API",
            "PATCH" => $"Partially updates an existing {resourceName} via the API",
            "DELETE" => $"Deletes an existing {resourceName} via the API",
            _ => $"Performs {httpMethod} operation on {resourceName} via the API"
        };

        return EscapeCommentText(methodDescription);
    }

    /// <summary>
    /// A non-blank model description wins. Otherwise the sentence is chosen by location and uses
    /// the raw OriginalName, not the camel-cased name. Either result is escaped.
    /// </summary>
    protected virtual string GetParameterDescription(IParameter parameter)
    {
        var description = !string.IsNullOrWhiteSpace(parameter.GetDescription())
            ? parameter.GetDescription()
            : parameter.GetLocation() switch
            {
                ParamKind.Path => $"Path parameter for {parameter.OriginalName}",
                ParamKind.Query => $"Query parameter for {parameter.OriginalName}",
                ParamKind.Header => $"Header parameter for {parameter.OriginalName}",
                ParamKind.Body => $"Request body parameter for {parameter.OriginalName}",
                _ => $"Parameter for {parameter.OriginalName}"
            };

        return EscapeCommentText(description);
    }

    protected virtual string BuildReturnDescription(IOperation operation, string? returnTypeWrapper)
    {
        var httpMethod = operation.GetMethod()?.ToUpperInvariant() ?? "REQUEST";
        var resourceName = GetResourceName(operation.GetPath());
        var wrapperType = (!string.IsNullOrWhiteSpace(returnTypeWrapper)) ? returnTypeWrapper : "Result";

        return httpMethod switch
        {
            "GET" => $"{wrapperType} containing the retrieved {resourceName} data",
            "POST" => $"{wrapperType} containing the created {resourceName} data",
            "PUT" => $"{wrapperType} containing the updated {resourceName} data",
            "PATCH" => $"{wrapperType} containing the updated {resourceName} data",
            "DELETE" => $"{wrapperType} confirming {resourceName} deletion",
            _ => $"{wrapperType} containing the {httpMethod} operation result"
        };
    }

    /// <summary>
    /// An explicit Type wins. If only schema data exists, the result is a placeholder token holding
    /// the camel-cased name, so "user_id" gives "$paramuserIdType". With neither, the result is
    /// "any".
    /// </summary>
    protected virtual string GetParameterType(IParameter parameter)
    {
        if (!string.IsNullOrWhiteSpace(parameter.Type))
        {
            return parameter.Type;
        }

        if (parameter.GetSchemaType() != null || parameter.GetSchemaReference() != null)
        {
            var paramName = ToCamelCaseIdentifier(parameter.OriginalName);
            return $"$param{paramName}Type";
        }

        return "any";
    }

    /// <summary>
    /// Schema data takes precedence over Type and yields the fixed token "$returnType". A blank
    /// Type and the literal "void" both give "void".
    /// </summary>
    protected virtual string GetReturnType(IOperationReturn response)
    {
        if (response.GetSchemaObjectValue() != null || response.GetSchemaStringArray() != null || response.GetSchemaType() != null)
        {
            return "$returnType";
        }

        if (!string.IsNullOrWhiteSpace(response.Type) && response.Type != "void")
        {
            return response.Type;
        }

        return "void";
    }

    /// <summary>
    /// Takes the last non-empty segment and strips its braces, so "/users/{id}/posts" gives "posts"
    /// but "/users/{id}" gives "id". Null, blank or "/" alone give "resource".
    /// </summary>
    protected virtual string GetResourceName(string? path)
    {
        if (string.IsNullOrWhiteSpace(path))
        {
            return "resource";
        }

        // Extract resource name from path (e.g., "/users/{id}/posts" -> "posts")
        var segments = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        if (segments.Length > 0)
        {
            return segments.Last().Replace("{", "").Replace("}", "");
        }

        return "resource";
    }

    /// <summary>
    /// Splits on '-', '_' and space. A single part is returned untouched, so "UserId" stays
    /// "UserId". With several parts, the first is lowercased and each later part is capitalised
    /// with the rest lowercased, so "X-Request-ID" gives "xRequestId". Input made only of
    /// delimiters is returned unchanged.
    /// </summary>
    protected virtual string ToCamelCaseIdentifier(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return name;
        }

        // Split by common delimiters and convert to camelCase
        var parts = name.Split(new[] { '-', '_', ' ' }, StringSplitOptions.RemoveEmptyEntries);

        if (parts.Length == 0)
        {
            return name;
        }

        if (parts.Length == 1)
        {
            return parts[0];
        }

        // First part is lowercase, rest are PascalCase
        var result = parts[0].ToLowerInvariant();
        for (var i = 1; i < parts.Length; i++)
        {
            result += char.ToUpperInvariant(parts[i][0]) + (parts[i].Length > 1 ? parts[i].Substring(1).ToLowerInvariant() : "");
        }

        return result;
    }

    protected virtual string EscapeCommentText(string? text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return text ?? "";
        }

        // Replace characters that break JSDoc comment parsing
        return text
            .Replace("/*", "/\\*")  // Escape comment start
            .Replace("*/", "*\\/"); // Escape comment end
    }
}
#pragma warning restore CS1591
