/*
 * Decides how an operation's query parameters are exposed. Build starts from the operation's query
 * parameters. It switches to an options object when the parse result uses the options prefix and
 * holds a query parameter, and otherwise to a single argument when exactly one primitive query
 * parameter exists. Build never fills the header list.
 */
#pragma warning disable CS1591
using System;
using System.Collections.Generic;
using System.Linq;
using Codegen.Core;
using ParamKind = Abstractions.ParamKind;

namespace Codegen.Angular;

internal class ParameterSetBuilder : IPropertyBuilder
{
    public ParameterSet Build(IOperation operation, ParametersParseResult parametersResult)
    {
        if (operation == null)
        {
            throw new ArgumentNullException(nameof(operation));
        }
        if (parametersResult == null)
        {
            throw new ArgumentNullException(nameof(parametersResult));
        }

        var parameterSet = new ParameterSet();
        parameterSet.SetQueryParameters(SelectQueryParameters(operation));
        
        // With no query parameters, both flags stay false, even if the parse result uses the
        // options prefix.
        if (!parameterSet.GetQueryParameters().Any())
        {
            return parameterSet;
        }

        // Analyze parameters to determine their types
        if (parametersResult.GetUseOptionsPrefix()
            && parametersResult.GetParameters().Any(arg => arg.GetLocation() == ParamKind.Query))
        {
            parameterSet.SetUsesOptionsObject(true);
            parameterSet.SetQueryParameters(parametersResult.GetParameters().Where(arg => arg.GetLocation() == ParamKind.Query).ToList());
        }
        else if (parameterSet.GetQueryParameters().Count == 1 && !IsExcludedFromSingleParameter(parameterSet.GetQueryParameters()[0]))
        {
            parameterSet.SetUsesSingleParameter(true);
            parameterSet.SingleParameter = parameterSet.GetQueryParameters()[0];
        }

        return parameterSet;
    }

    public List<IParameter> SelectQueryParameters(IOperation operation)
    {
        if (operation?.GetParameters() == null)
        {
            return new List<IParameter>();
        }

        return operation.GetParameters().Where(p => p.GetLocation() == ParamKind.Query).ToList();
    }

    public List<IParameter> SelectHeaderParameters(IOperation operation, GeneratorOptions options)
    {
        if (operation?.GetParameters() == null)
        {
            return new List<IParameter>();
        }
        return operation.GetParameters().Where(p => p.GetLocation() == ParamKind.Header).ToList();
    }

    public bool IsExcludedFromSingleParameter(IParameter parameter)
    {
        if (parameter == null)
        {
            return true;
        }

        return !parameter.IsPrimitive();
    }
}
#pragma warning restore CS1591
