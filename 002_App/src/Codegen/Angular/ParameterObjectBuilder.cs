using System;
using Codegen.Core;

namespace Codegen.Angular;

/// <summary>
/// Builds the query part of a generated HTTP call: the statements that fill the paramObj record,
/// and the expression passed as <c>params</c>. Both go through the base service's createParams,
/// which turns an object into HttpParams.
/// </summary>
internal class ParameterObjectBuilder : IParameterTupleBuilder
{
    private readonly IPropertyBuilder parameterSelector;

    public ParameterObjectBuilder() : this(new ParameterSetBuilder())
    {
    }

    public ParameterObjectBuilder(IPropertyBuilder parameterSelector)
    {
        this.parameterSelector = parameterSelector ?? throw new ArgumentNullException(nameof(parameterSelector));
    }

    /// <summary>
    /// Returns the declaration code (empty when none is needed) and the params expression (null
    /// when the operation has no query parameters).
    /// </summary>
    public (string Type, string DefaultValue) BuildParameters(IOperation operation, ParametersParseResult parametersResult, IParameterNamer parameterHandler)
    {
        if (operation == null)
            throw new ArgumentNullException(nameof(operation));
        if (parameterHandler == null)
            throw new ArgumentNullException(nameof(parameterHandler));

        var queryParameters = parameterSelector.SelectQueryParameters(operation);
        if (queryParameters.Count == 0)
        {
            return ("", null);
        }

        var paramObjCode = parameterHandler.GetParamsCode(operation, parametersResult);
        if (!string.IsNullOrEmpty(paramObjCode))
        {
            return (paramObjCode, "this.createParams(paramObj)");
        }

        // The namer writes no paramObj for a single complex query parameter: its object itself
        // becomes the params.
        var parameter = queryParameters[0];
        var value = parametersResult.GetUseOptionsPrefix()
            ? OptionsConditionHelper.BuildOptionAccess(parameter.VariableName, parametersResult)
            : parameter.VariableName;
        return ("", $"this.createParams({value})");
    }
}
