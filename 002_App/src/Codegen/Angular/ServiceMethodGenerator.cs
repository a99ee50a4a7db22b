using System.Collections.Generic;
using System.Linq;
using System.Text;
using Abstractions;
using App.Reflection.Proxies;
using Codegen.Core;

namespace Codegen.Angular;

/// <summary>
/// Writes one Angular service method per operation: its JSDoc, its typed parameters, its
/// Observable return type and a body that sends the request through this.http. Each part comes
/// from its own builder; this class only puts them together.
/// </summary>
internal class ServiceMethodGenerator : IServiceGenerator
{
    private readonly IPropertyTupleBuilder signatureBuilder;
    private readonly ITypeNameFormatter requestGenerator;
    private readonly IIdentifierNamer returnTypeResolver;
    private readonly ITypeExpressionBuilder documentationGenerator;
    private readonly IEnumerableTypeBuilder nameFormatter;

    public ServiceMethodGenerator()
    {
        signatureBuilder = new OperationSignatureBuilder();
        requestGenerator = new RequestCodeGenerator();
        returnTypeResolver = new ReturnTypeResolver();
        nameFormatter = new ServiceNameFormatter();
        documentationGenerator = new JsDocGenerator(nameFormatter);
    }

    /// <summary>
    /// Adds the method to the service class. The placeholders in its text are bound to their
    /// types here: the parameter types by the signature, the parameter and return types by the
    /// filter.
    /// </summary>
    public void Dispatch(ISourceWriter writer, IOperation operation, InjectableBuilder builder, IPropertyFilter filter)
    {
        var (parameters, importTypes, parametersResult) = signatureBuilder.BuildOperationSignature(operation, builder);
        var method = BuildMethod(operation, builder, parameters, parametersResult);

        writer.AddDefinition(method, expression =>
        {
            importTypes?.Invoke(expression);
            if (filter.RequiresCustomBody(operation))
            {
                filter.WriteBody(operation, expression);
            }

            // The filter binds $returnType for declared, named and CLR types only; an inline
            // array or dictionary type is bound here.
            var inlineReturnType = operation.GetReturn()?.GetInlineType();
            if (inlineReturnType != null)
            {
                expression.AddPlaceholder("$returnType", inlineReturnType);
            }

            // The query record only feeds createParams, which takes any value.
            if (method.Contains("$paramObjValueType"))
            {
                expression.AddPlaceholder("$paramObjValueType", "unknown");
            }
        });
    }

    /// <summary>
    /// The JSDoc comment of the method; empty when documentation is off.
    /// </summary>
    public string Describe(IOperation operation, InjectableBuilder builder)
    {
        var (_, _, parametersResult) = signatureBuilder.BuildOperationSignature(operation, builder);
        return documentationGenerator.BuildOperationComment(operation, builder, parametersResult);
    }

    /// <summary>
    /// The whole method text, as Dispatch writes it, with its placeholders unbound.
    /// </summary>
    public string Render(IOperation operation, InjectableBuilder builder)
    {
        var (parameters, _, parametersResult) = signatureBuilder.BuildOperationSignature(operation, builder);
        return BuildMethod(operation, builder, parameters, parametersResult);
    }

    /// <summary>
    /// The method body: the query record, then the return of the HTTP call.
    /// </summary>
    public string BuildBody(IOperation operation, InjectableBuilder builder)
    {
        var (_, _, parametersResult) = signatureBuilder.BuildOperationSignature(operation, builder);
        return requestGenerator.GenerateRequestWithParameters(operation, builder, parametersResult);
    }

    /// <summary>
    /// The typed parameter list, e.g. "id: number, page?: number".
    /// </summary>
    public string BuildParameterList(IOperation operation, InjectableBuilder builder)
    {
        var (parameters, _, _) = signatureBuilder.BuildOperationSignature(operation, builder);
        return parameters;
    }

    /// <summary>
    /// The declared return type, e.g. "Observable&lt;Pet&gt;"; with error handling on, errors
    /// may yield null, so "| null" is added.
    /// </summary>
    public string BuildReturnType(IOperation operation, InjectableBuilder builder)
    {
        var returnType = returnTypeResolver.ResolveReturnType(operation);
        if (builder.WritesResource(operation))
        {
            return $"HttpResourceRef<{returnType} | undefined>";
        }

        if (builder.ObserveResponse)
        {
            returnType = $"{TypeScriptKeywords.HttpResponse}<{returnType}>";
        }

        if (builder.Enabled)
        {
            returnType += " | null";
        }

        var wrapper = builder.GetResponseWrapper();
        return string.IsNullOrEmpty(wrapper) ? returnType : $"{wrapper}<{returnType}>";
    }

    private string BuildMethod(IOperation operation, InjectableBuilder builder, string parameters, ParametersParseResult parametersResult)
    {
        var method = new StringBuilder();

        var comment = documentationGenerator.BuildOperationComment(operation, builder, parametersResult);
        if (!string.IsNullOrEmpty(comment))
        {
            method.AppendLine(comment);
        }

        var name = nameFormatter.OperationName(operation, builder);
        if (builder.WritesResource(operation))
        {
            AppendResourceMethod(method, name, operation, builder, parameters, parametersResult);
            return method.ToString();
        }

        method.AppendLine($"{name}({parameters}): {BuildReturnType(operation, builder)} {{");

        // The body is indented one level; blank lines are dropped.
        var body = requestGenerator.GenerateRequestWithParameters(operation, builder, parametersResult);
        foreach (var line in body.Split('\n').Select(l => l.TrimEnd()).Where(l => l.Length > 0))
        {
            method.AppendLine("  " + line);
        }

        method.Append('}');
        return method.ToString();
    }

    /// <summary>
    /// The httpResource form: each parameter is taken as a signal, and a request function with
    /// the plain parameters builds the request from their values. With a trigger, no request is
    /// made until the trigger is true.
    /// </summary>
    private void AppendResourceMethod(StringBuilder method, string name, IOperation operation, InjectableBuilder builder, string parameters, ParametersParseResult parametersResult)
    {
        var signals = new List<string>();
        var values = new List<string>();
        if (builder.HttpResourceTrigger)
        {
            signals.Add("trigger: Signal<boolean>");
        }

        // "page?: number" becomes "page?: Signal<number | undefined>", read as "page?.()".
        foreach (var declaration in parametersResult.Declarations)
        {
            var colon = declaration.IndexOf(':');
            var parameter = declaration.Substring(0, colon);
            var type = declaration.Substring(colon + 2);
            var optional = parameter.EndsWith("?");
            signals.Add($"{parameter}: Signal<{type}{(optional ? " | undefined" : "")}>");
            values.Add(parameter + (optional ? ".()" : "()"));
        }

        var returnType = returnTypeResolver.ResolveReturnType(operation);
        var request = $"request({string.Join(", ", values)})";
        if (builder.HttpResourceTrigger)
        {
            request = $"trigger() ? {request} : undefined";
        }

        // Date strings become Date objects through the resource's parse.
        var parse = builder.TransformsDates(operation)
            ? $", {{ parse: value => this.transformDates(value as {returnType}) }}"
            : "";

        method.AppendLine($"{name}({string.Join(", ", signals)}): {BuildReturnType(operation, builder)} {{");
        method.AppendLine($"  const request = ({parameters}) => {{");
        var body = requestGenerator.GenerateRequestWithParameters(operation, builder, parametersResult);
        foreach (var line in body.Split('\n').Select(l => l.TrimEnd()).Where(l => l.Length > 0))
        {
            method.AppendLine("    " + line);
        }

        method.AppendLine("  }");
        method.AppendLine($"  return httpResource<{returnType}>(() => {request}{parse});");
        method.Append('}');
    }
}
