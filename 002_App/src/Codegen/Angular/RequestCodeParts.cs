/*
 * Generates pieces of Angular request code as text. BodyParameterProvider finds the parameter that
 * carries an operation's request body and the expression that supplies its value.
 * HttpCallCodeGenerator builds a `this.http.<method><T>(...)` call expression, and
 * RequestStatementBuilder wraps such an expression in a `return this.createRequest(...)`
 * statement. None of the classes hold fields, so their methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Codegen.Core;
using ParamKind = Abstractions.ParamKind;

namespace Codegen.Angular {
    internal class BodyParameterProvider : IBodyParameterProvider {
        public IParameter GetBodyParameter(IOperation operation) {
            if (operation == null) {
                throw new System.ArgumentNullException("operation");
            }
            // When the operation declares a request body, a parameter already marked as Body is
            // preferred over building a new one.
            if (operation.RequestBody != null) {
                System.Collections.Generic.List<IParameter> parameters = operation.GetParameters();
                IParameter found;
                if (parameters == null) {
                    found = null;
                } else {
                    found = System.Linq.Enumerable.FirstOrDefault<IParameter>(parameters, p => p.GetFormat() == ParamKind.Body);
                }
                IParameter bodyParam = found;
                // A "body" parameter is built from the request body only when it has a type name;
                // with an empty type name, null is returned even though a request body exists.
                if (bodyParam == null && !string.IsNullOrEmpty(operation.RequestBody.TypeName)) {
                    IParameter created = new IParameter(){Name = "body"};
                    created.SetFormat(ParamKind.Body);
                    created.TypeName = operation.RequestBody.TypeName;
                    created.SetSchema(operation.RequestBody.GetSchema());
                    created.VariableName = "body";
                    bodyParam = created;
                }
                return bodyParam;
            }
            // With no request body, any parameter marked as Body is still returned, or null if
            // there is none or the list is null.
            System.Collections.Generic.List<IParameter> allParameters = operation.GetParameters();
            if (allParameters == null) {
                return null;
            }
            return System.Linq.Enumerable.FirstOrDefault<IParameter>(allParameters, p => p.GetFormat() == ParamKind.Body);
        }

        /// <summary>
        /// The result defaults to the parameter's variable name. When the options ask for the
        /// options prefix and their own list holds a Body parameter, that parameter's property name
        /// is turned into an options access expression instead. Null options keep the variable
        /// name.
        /// </summary>
        public string ResolveBodyValue(IParameter bodyParam, ParametersParseResult options) {
            if (bodyParam == null) {
                throw new System.ArgumentNullException("bodyParam");
            }
            BodyParameterHelper.EnsureValid(bodyParam);
            string value = bodyParam.VariableName;
            if (options?.GetUseOptionsPrefix() == true) {
                System.Collections.Generic.List<IParameter> optionParameters = options.GetParameters();
                IParameter found;
                if (optionParameters == null) {
                    found = null;
                } else {
                    found = System.Linq.Enumerable.FirstOrDefault<IParameter>(optionParameters, p => p.GetFormat() == ParamKind.Body);
                }
                IParameter optionBody = found;
                if (optionBody != null) {
                    value = OptionsConditionHelper.BuildOptionAccess(optionBody.PropertyName, options);
                }
            }
            return value;
        }
    }

    internal class RequestStatementBuilder : ITextJoiner {
        /// <summary>
        /// For example, httpCall "C", operationId "getPet" and error handling on give "return
        /// this.createRequest(() =&gt; C, 'getPet');". With error handling off, the id is left out
        /// and may be empty.
        /// </summary>
        public string BuildCreateRequestStatement(string httpCall, string operationId, bool withErrorHandling) {
            if (string.IsNullOrEmpty(httpCall)) {
                throw new System.ArgumentException("HTTP call cannot be null or empty", "httpCall");
            }
            if (withErrorHandling && string.IsNullOrEmpty(operationId)) {
                throw new System.ArgumentException("Operation ID is required when error handling is enabled", "operationId");
            }
            if (withErrorHandling) {
                return "return this.createRequest(() => " + httpCall + ", '" + operationId + "');";
            }
            return "return this.createRequest(() => " + httpCall + ");";
        }
    }

    internal class HttpCallCodeGenerator : IFetchBuilder {
        /// <summary>
        /// Each argument goes on its own line with a six-space indent, joined by a comma and a line
        /// break, and the closing parenthesis gets a four-space indent. Empty body or options are
        /// skipped. For example, "GET", "Pet" and "url" give "this.http.get&lt;Pet&gt;(", then "
        /// url", then "    )".
        /// </summary>
        public string BuildHttpCallExpression(string httpMethod, string returnType, string url, string body = null, string options = null) {
            if (string.IsNullOrEmpty(httpMethod)) {
                throw new System.ArgumentException("HTTP method cannot be null or empty", "httpMethod");
            }
            if (string.IsNullOrEmpty(returnType)) {
                throw new System.ArgumentException("Return type cannot be null or empty", "returnType");
            }
            if (string.IsNullOrEmpty(url)) {
                throw new System.ArgumentException("URL cannot be null or empty", "url");
            }
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            // Angular HttpClient method names are lowercase, so "POST" becomes the call
            // this.http.post.
            builder.Append("this.http." + httpMethod.ToLowerInvariant() + "<" + returnType + ">(");
            builder.AppendLine();
            builder.Append("      " + url);
            if (!string.IsNullOrEmpty(body)) {
                builder.AppendLine(",");
                builder.Append("      " + body);
            }
            if (!string.IsNullOrEmpty(options)) {
                builder.AppendLine(",");
                builder.Append("      " + options);
            }
            builder.AppendLine();
            builder.Append("    )");
            return builder.ToString();
        }

        public bool HasRequestBody(IOperation operation) {
            if (operation == null) {
                throw new System.ArgumentNullException("operation");
            }
            // The decision rests only on the HTTP method, compared without regard to case. A null
            // method gives false.
            string method = operation.GetHttpMethod()?.ToUpperInvariant();
            return method == "POST" || method == "PUT" || method == "PATCH";
        }
    }
}
