using Codegen.Core;
using System.Linq;
using System;
using ParamKind = Abstractions.ParamKind;

namespace Codegen.Angular
{
    /// <summary>
    /// Angular implementation of the request code generator that uses buildUrl
    /// </summary>
    internal class RequestCodeGenerator : ITypeNameFormatter
    {
        /// <summary>
        /// Initializes a new instance of the RequestCodeGenerator class
        /// </summary>
        public RequestCodeGenerator() : this(new PathTemplateRewriter(), new ServiceParamsWriter())
        {
        }
        /// <summary>
        /// Initializes a new instance of the RequestCodeGenerator class
        /// </summary>
        public RequestCodeGenerator(ITypeNamer urlGenerator, IParameterNamer parameterHandler)
        {
            // Both collaborators are mandatory; the remaining builders are always created here and
            // cannot be replaced.
            _urlGenerator = urlGenerator ?? throw new ArgumentNullException(nameof(urlGenerator));
            _parameterHandler = parameterHandler ?? throw new ArgumentNullException(nameof(parameterHandler));
            _statementBuilder = new RequestStatementBuilder();
            _httpCallGenerator = new HttpCallCodeGenerator();
            _bodyParameterFinder = new BodyParameterProvider();
            _parameterObjectBuilder = new ParameterObjectBuilder();
        }

        /// <summary>
        /// Generates Angular request code for the specified OpenAPI operation.
        /// </summary>
        /// <param name="operation">The operation metadata from Swagger</param>
        /// <param name="options">Options for request generation</param>
        /// <returns>Request code for the operation in Angular format</returns>
        public string GenerateRequest(IOperation operation, InjectableBuilder options)
        {
            // Create a default ParametersResult when not provided
            var parametersResult = new ParametersParseResult();
            return GenerateRequestWithParameters(operation, options, parametersResult);
        }

        /// <summary>
        /// Generates Angular request code for the specified OpenAPI operation with parameters result.
        /// </summary>
        /// <param name="operation">The operation metadata from Swagger</param>
        /// <param name="options">Options for request generation</param>
        /// <param name="parametersResult">Result from parameters processing</param>
        /// <returns>Request code for the operation in Angular format</returns>
        public string GenerateRequestWithParameters(IOperation operation, InjectableBuilder options, ParametersParseResult parametersResult)
        {
            if (operation is null)
            {
                throw new ArgumentNullException(nameof(operation));
            }

            if (options is null)
            {
                throw new ArgumentNullException(nameof(options));
            }

            if (parametersResult is null)
            {
                throw new ArgumentNullException(nameof(parametersResult));
            }

            var builder = new System.Text.StringBuilder();
            
            // Add any parameter variable declarations
            var (fileVariables, paramsVariable) = _parameterObjectBuilder.BuildParameters(operation, parametersResult, _parameterHandler);
            if (!string.IsNullOrEmpty(fileVariables))
            {
                builder.Append(fileVariables);
            }
            
            // Generate the URL using the URL generator
            var urlExpression = _urlGenerator.RewritePathTemplate(operation, options, parametersResult);
            // The URL expression is wrapped in a template literal so interpolated path parameters
            // are resolved by the generated code.
            var urlSource = $"this.buildUrl(`{urlExpression}`)";
            
            // Determine the return type and the HTTP method
            var returnType = GetReturnTypeExpression(operation);
            var methodLower = operation.GetMethod().ToLowerInvariant();
            
            // Generate request body
            string? bodyExpression = null;
            // A body is emitted only when the call generator reports that one is needed; when no
            // body parameter exists an empty object is sent instead of skipping the body.
            if (_httpCallGenerator.HasRequestBody(operation))
            {
                var bodyParam = _bodyParameterFinder.GetBodyParameter(operation);
                if (bodyParam != null)
                {
                    bodyExpression = _bodyParameterFinder.ResolveBodyValue(bodyParam, parametersResult);
                }
                else
                {
                    // If body param not found but body is required, create empty body
                    bodyExpression = "{}";
                }
            }

            // Generate a simple options expression for the URL builder
            var optionsParts = new System.Collections.Generic.List<string>();

            // Add params if present
            if (!string.IsNullOrEmpty(paramsVariable))
            {
                optionsParts.Add($"params: {paramsVariable}");
            }

            // Generate headers
            var headersExpression = BuildHeaders(operation, options, parametersResult);

            // Extract just the inner headers content for Angular (removing outer braces)
            if (!string.IsNullOrEmpty(headersExpression)) {
                // Headers come back as "{ headers: { ... } }"; stripping the outer braces leaves
                // "headers: { ... }", which can be merged with params into one options object.
                var headersTrimmed = headersExpression.Trim();
                if (headersTrimmed.StartsWith("{") && headersTrimmed.EndsWith("}")) {
                    headersTrimmed = headersTrimmed.Substring(1, headersTrimmed.Length - 2).Trim();
                }
                if (!string.IsNullOrEmpty(headersTrimmed)) {
                    optionsParts.Add(headersTrimmed);
                }
            }

            // An httpResource method's request function returns the request itself.
            if (options.WritesResource(operation))
            {
                builder.Append($"return {{ url: {string.Join(", ", optionsParts.Prepend(urlSource))} }};");
                return builder.ToString();
            }

            if (options.ObserveResponse)
            {
                optionsParts.Add("observe: 'response'");
            }

            // Build the options expression
            string? optionsExpression = null;
            // With neither params nor headers the options expression stays null.
            if (optionsParts.Any())
            {
                optionsExpression = $"{{ {string.Join(", ", optionsParts)} }}";
            }

            // Generate the Angular HTTP call
            var optionsObject = _httpCallGenerator.BuildHttpCallExpression(
                methodLower,
                returnType, 
                urlSource,
                bodyExpression,
                optionsExpression
            );

            // Date strings become Date objects; with observe the body is read from the response.
            if (options.TransformsDates(operation))
            {
                optionsObject += options.ObserveResponse
                    ? ".pipe(map(response => response.clone({ body: this.transformDates(response.body) })))"
                    : ".pipe(map(value => this.transformDates(value)))";
            }

            // Emit the request statement
            var content = _statementBuilder.BuildCreateRequestStatement(
                optionsObject,
                operation.GetId(),
                options.Enabled
            );

            builder.Append(content);

            return builder.ToString();
        }

        /// <summary>
        /// Builds the URL template literal for the operation
        /// </summary>
        public string BuildUrlLiteral(IOperation operation, InjectableBuilder options)
        {
            var parametersResult = new ParametersParseResult();
            var urlExpression = _urlGenerator.RewritePathTemplate(operation, options, parametersResult);
            return "`" + urlExpression + "`";
        }

        /// <summary>
        /// Builds the params object literal from the path parameters
        /// </summary>
        public string BuildPathParamsLiteral(IOperation operation)
        {
            // A null parameter list is treated as empty, giving an empty string rather than an
            // empty params object.
            var pathParams = operation.GetParameters()?
                .Where(p => p.GetLocation() == ParamKind.Path)
                .ToList() ?? new System.Collections.Generic.List<IParameter>();

            if (!pathParams.Any())
            {
                return "";
            }

            var builder = new System.Text.StringBuilder("{ params: { ");
            for (int i = 0; i < pathParams.Count; i++)
            {
                var param = pathParams[i];
                // Names are prettified before Name and VariableName are read, so the comparison
                // below uses the final identifiers.
                BodyParameterHelper.PrettyName(param);
                if (i > 0)
                {
                    builder.Append(", ");
                }

                var name = param.Name;
                var variableName = param.VariableName;
                if (param.IsRequired())
                {
                    // When the wire name matches the variable, the shorthand property form is
                    // written; otherwise the wire name is quoted as the key.
                    if (name != variableName)
                    {
                        builder.Append($"'{name}': {variableName}");
                    }
                    else
                    {
                        builder.Append(variableName ?? "");
                    }
                }
                else
                {
                    // Optional parameters are spread in only when defined, so an absent value adds
                    // no key.
                    builder.Append($"...(typeof {variableName} !== 'undefined' ? {{ '{name}': {variableName} }} : {{}})");
                }
            }

            builder.Append(" } }");
            return builder.ToString();
        }

        /// <summary>
        /// Generates request headers for Angular
        /// </summary>
        public string BuildHeaders(IOperation operation, InjectableBuilder options)
        {
            var parametersResult = new ParametersParseResult();
            return BuildHeaders(operation, options, parametersResult);
        }

        /// <summary>
        /// Generates request headers for Angular with parameters result
        /// </summary>
        private string BuildHeaders(IOperation operation, InjectableBuilder options, ParametersParseResult parametersResult)
        {
            // Filter parameters to only include header parameters
            var headerParams = operation.GetParameters()?
                .Where(p => p.GetLocation() == ParamKind.Header)
                .ToList() ?? new System.Collections.Generic.List<IParameter>();

            // No header parameters yields an empty string, which the request builder treats as no
            // headers.
            if (!headerParams.Any())
            {
                return "";
            }

            var builder = new System.Text.StringBuilder("{ ");
            builder.Append("headers: { ");
            
            bool first = true;
            foreach (var param in headerParams)
            {
                BodyParameterHelper.PrettyName(param);
                if (!first)
                {
                    builder.Append(", ");
                }
                
                var name = param.Name;
                var variableExpression = param.VariableName;
                
                // With the options prefix enabled, the value is read from the options object by
                // its property name rather than a local variable.
                if (parametersResult.GetUseOptionsPrefix())
                {
                    variableExpression = OptionsConditionHelper.BuildOptionAccess(param.OptionsPropertyName, parametersResult);
                }

                // For headers, we need to convert each value explicitly to string
                // HTTP headers don't accept objects, numbers, or booleans - they must be strings
                if (!param.IsRequired())
                {
                    // Optional headers are added only when the value is truthy, so 0, false and
                    // empty strings are left out as well as undefined.
                    builder.Append($"...({variableExpression} && {{ '{name}': String({variableExpression}) }})");
                }
                else
                {
                    // Values are wrapped in String() because header values must be strings.
                    builder.Append($"'{name}': String({variableExpression})");
                }
                
                first = false;
            }
            
            builder.Append(" }"); // Close headers object
            builder.Append(" }"); // Close options object

            return builder.ToString();
        }

        /// <summary>
        /// Generates request body for Angular
        /// </summary>
        public string BuildBodyLiteral(IOperation operation)
        {
            // A missing operation or request body yields the literal "null".
            if (operation?.RequestBody == null)
            {
                return "null";
            }

            var method = operation.GetMethod()?.ToLowerInvariant();

            // For 'get', 'head', and 'delete' methods, use a null value instead of a request body parameter
            if (method == "get" || method == "head" || method == "delete")
            {
                return "null";
            }

            // Otherwise, use the body parameter
            var bodyParam = _bodyParameterFinder.GetBodyParameter(operation);
            if (bodyParam != null)
            {
                return bodyParam.VariableName;
            }
            
            // A declared body with no matching parameter is treated as inconsistent input and
            // stops generation.
            throw new System.InvalidOperationException($"Operation '{operation.GetId()}' has RequestBody but no body parameter in Parameters collection. This indicates a validation or operation construction issue.");
        }

        /// <summary>
        /// Builds the object literal from the form parameters
        /// </summary>
        public string BuildFormParamsLiteral(IOperation operation)
        {
            // Selection uses the header location, the same as BuildHeaders.
            var formParams = operation.GetParameters()?
                .Where(p => p.GetLocation() == ParamKind.Header)
                .ToList() ?? new System.Collections.Generic.List<IParameter>();

            if (!formParams.Any())
            {
                return "";
            }

            var builder = new System.Text.StringBuilder("{ ");
            for (int i = 0; i < formParams.Count; i++)
            {
                var param = formParams[i];
                if (i > 0)
                {
                    builder.Append(", ");
                }

                var name = param.Name;
                var variableName = param.VariableName;
                if (param.IsRequired())
                {
                    builder.Append($"'{name}': String({variableName})");
                }
                else
                {
                    builder.Append($"...({variableName} && {{ '{name}': String({variableName}) }})");
                }
            }

            builder.Append(" }");
            return builder.ToString();
        }

        /// <summary>
        /// Produces the TypeScript return type: a union of referenced names, the shared
        /// placeholder, a stated TypeScript type, or void.
        /// </summary>
        private string GetReturnTypeExpression(IOperation operation)
        {
            var response = operation.GetResponse();
            if (response == null)
            {
                return "void";
            }

            if (response.OriginalUnionTypes != null && response.OriginalUnionTypes.Any())
            {
                var names = new System.Collections.Generic.List<string>();
                foreach (var member in response.OriginalUnionTypes)
                {
                    if (!string.IsNullOrWhiteSpace(member.GetReferenceId()))
                    {
                        var typeName = member.GetReferenceId();
                        // Dotted reference ids are joined into one identifier; "pet_store.order"
                        // becomes "PetStoreOrder".
                        if (typeName.Contains('.'))
                        {
                            var parts = typeName.Split('.');
                            typeName = string.Join("", parts.Select(ToPascalCase));
                        }
                        names.Add(typeName);
                    }
                }

                // Duplicates are removed so a type referenced twice appears once in the union.
                var distinctNames = names.Distinct().ToList();
                // If no union member has a reference id, the checks below are tried instead.
                if (distinctNames.Any())
                {
                    return string.Join(" | ", distinctNames);
                }
            }

            if (response.GetInlineType() != null || response.GetSchema() != null || response.GetTypeName() != null || response.GetClrType() != null)
            {
                return "$returnType";
            }

            // A TypeScript type of "void" falls through to the same final result.
            if (!string.IsNullOrWhiteSpace(response.TypeScriptType) && response.TypeScriptType != "void")
            {
                return response.TypeScriptType;
            }

            return "void";
        }

        private static string ToPascalCase(string value)
        {
            // Underscore parts are title-cased, so letters after the first are lowered: "my_ID"
            // becomes "MyId".
            if (value.Contains('_'))
            {
                var parts = value.Split('_');
                return string.Join("", parts.Select(ToTitleCase));
            }

            if (!string.IsNullOrEmpty(value))
            {
                // Without underscores only the first letter is raised and the rest is kept as is.
                return char.ToUpper(value[0]) + value.Substring(1);
            }

            return "";
        }

        private static string ToTitleCase(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                return char.ToUpper(value[0]) + value.Substring(1).ToLowerInvariant();
            }

            return "";
        }

        private readonly ITypeNamer _urlGenerator;
        private readonly IParameterNamer _parameterHandler;
        private readonly ITextJoiner _statementBuilder;
        private readonly IFetchBuilder _httpCallGenerator;
        private readonly IBodyParameterProvider _bodyParameterFinder;
        private readonly IParameterTupleBuilder _parameterObjectBuilder;
    }
}
