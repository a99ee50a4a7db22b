/*
 * Carries Build's decision on how query parameters are passed. Both flags start false, and Build
 * sets at most one of them. Both lists start empty.
 */
#pragma warning disable CS1591
using System.Collections.Generic;

namespace Codegen.Core;

/// <summary>
/// Represents the result of parsing operation parameters and their types.
/// </summary>
internal class ParameterSet
{
    private bool _usesOptionsObject;
    private List<IParameter> _queryParameters = new List<IParameter>();
    private List<IParameter> _headerParameters = new List<IParameter>();
    private bool _usesSingleParameter;

    public IParameter? SingleParameter { get; set; }

    public bool GetUsesOptionsObject()
    {
        return _usesOptionsObject;
    }

    public void SetUsesOptionsObject(bool value)
    {
        _usesOptionsObject = value;
    }

    public List<IParameter> GetQueryParameters()
    {
        return _queryParameters;
    }

    public void SetQueryParameters(List<IParameter> value)
    {
        // Replaces the list reference rather than copying it, and GetQueryParameters returns that
        // same live list, so changes made by a caller are visible here.
        _queryParameters = value;
    }

    public List<IParameter> GetHeaderParameters()
    {
        return _headerParameters;
    }

    public void SetHeaderParameters(List<IParameter> value)
    {
        _headerParameters = value;
    }

    public bool GetUsesSingleParameter()
    {
        return _usesSingleParameter;
    }

    public void SetUsesSingleParameter(bool value)
    {
        _usesSingleParameter = value;
    }
}
#pragma warning restore CS1591
