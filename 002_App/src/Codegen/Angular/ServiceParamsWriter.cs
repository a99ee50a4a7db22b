/*
 * Builds TypeScript lines that copy an operation's query parameters into a paramObj record.
 * GetParamsCode chooses between three outputs. It returns options-based lines when the parse
 * result asks for the options prefix and holds a query parameter. It returns nothing when the only
 * query parameter is complex, and direct assignments from method variables otherwise. Lines after
 * the paramObj declaration carry a four-space indent. The "$paramObjValueType" text is emitted as
 * written.
 */
using Codegen.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ParamKind = Abstractions.ParamKind;

namespace Codegen.Angular;

internal class ServiceParamsWriter : IParameterNamer
{
    public string GetParamsCode(IOperation operation, ParametersParseResult parametersResult)
    {
        if (operation == null)
            throw new ArgumentNullException(nameof(operation));
        if (parametersResult == null)
            throw new ArgumentNullException(nameof(parametersResult));
        var parameters = operation.GetParameters();
        // A null parameter list counts as empty, so GetParamsCode returns "".
        var filtered = parameters != null
            ? parameters.Where(t => t.GetLocation() == ParamKind.Query).ToList()
            : null;
        List<IParameter> queryParams = filtered ?? new List<IParameter>();
        if (!queryParams.Any())
            return "";
        if (parametersResult.GetUseOptionsPrefix())
        {
            bool hasQueryParams = parametersResult.GetParameters()
                .Any(u => u.GetLocation() == ParamKind.Query);
            if (hasQueryParams)
                return GetOptionsParams(parametersResult.GetParameters(), parametersResult);
        }

        // A single complex query parameter is prepared through BodyParameterHelper and produces no
        // paramObj code.
        if (queryParams.Count == 1 && !IsSimpleParameter(queryParams[0]))
        {
            BodyParameterHelper.Prepare(queryParams[0]);
            return "";
        }

        return GetQueryParams(queryParams);
    }

    public string GetOptionsParams(List<IParameter> optionsParameters)
    {
        return GetOptionsParams(optionsParameters, null);
    }
    public string GetOptionsParams(List<IParameter> optionsParameters, ParametersParseResult parametersResult)
    {
        if (optionsParameters == null)
            throw new ArgumentNullException(nameof(optionsParameters));
        var o = new StringBuilder();
        // This string is not interpolated, so "{}" is output literally; GetQueryParams gets the
        // same "{}" by writing "{{}}" inside an interpolated string.
        o.AppendLine("const paramObj: Record<string, $paramObjValueType> = {};");
        var qReal = optionsParameters
            .Where(x => x.GetLocation() == ParamKind.Query)
            .ToList();

        foreach (var item in qReal)
        {
            BodyParameterHelper.Prepare(item);
            string camel = item.OriginalName;
            string propertyName = item.OptionsPropertyName;
            // A parse result supplies the defined-check through OptionsConditionHelper; without
            // one, a typeof check on options is used. For example, OptionsPropertyName "pageSize"
            // with OriginalName "page_size" gives "if (typeof options?.pageSize !== 'undefined')
            // paramObj['page_size'] = options.pageSize;".
            string cond = parametersResult != null
              ? OptionsConditionHelper.BuildOptionDefinedCheck(
                  propertyName,
                  parametersResult
               )
              : $"typeof options?.{propertyName} !== 'undefined'";
            o.AppendLine(
            $"    if ({cond}) paramObj['{camel}'] = options.{propertyName};"
            );
        }
        return o.ToString();
    }
    public string GetQueryParams(List<IParameter> queryParams)
    {
        if (queryParams == null)
            throw new ArgumentNullException(nameof(queryParams));
        var param = new StringBuilder();
        param.AppendLine($"const paramObj: Record<string, $paramObjValueType> = {{}};");
        foreach (var p in queryParams)
        {
            var orginalName = p.OriginalName;
            var name = p.VariableName;
            // Required parameters are assigned unconditionally. Optional ones are guarded so that
            // an undefined variable never becomes a key. For example, optional "size" with
            // OriginalName "page_size" gives "if (typeof size !== 'undefined')
            // paramObj['page_size'] = size;".
            if (p.IsRequired())
                param.AppendLine($"    paramObj['{orginalName}'] = {name};");
            else
                param.AppendLine($"    if (typeof {name} !== 'undefined') paramObj['{orginalName}'] = {name};");
        }
        return param.ToString();
    }
    private bool IsSimpleParameter(IParameter parameter)
    {
        return !parameter.IsComplexType();
    }
}
