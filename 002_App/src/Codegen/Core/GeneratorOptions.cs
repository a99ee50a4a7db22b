#pragma warning disable CS1591
using System;

namespace Codegen.Core;

/// <summary>
/// Settings that control how client code is generated.
/// </summary>
internal class GeneratorOptions
{
    private bool _emitDocumentation;
    /// <summary>
    /// Defaults to 4 when never set; SetIndentSize stores any value unchecked, including zero or
    /// negative.
    /// </summary>
    private int _indentSize = 4;
    private string? _responseWrapper;
    private bool _enableStrictTypes;
    private string? _moduleName;

    /// <summary>
    /// Defaults to "BASE_URL" until a caller replaces it.
    /// </summary>
    public string BaseUrlVariableName { get; set; } = "BASE_URL";

    public Func<IModelTree, string>? NameFormatter { get; set; }

    public bool GetEmitDocumentation()
    {
        return _emitDocumentation;
    }

    public void SetEmitDocumentation(bool value)
    {
        _emitDocumentation = value;
    }

    public int GetIndentSize()
    {
        return _indentSize;
    }

    public void SetIndentSize(int value)
    {
        _indentSize = value;
    }

    public string? GetResponseWrapper()
    {
        return _responseWrapper;
    }

    /// <summary>
    /// A null wrapper makes BuildReturnsComment emit bare return types instead of wrapped ones.
    /// </summary>
    public void SetResponseWrapper(string? value)
    {
        _responseWrapper = value;
    }

    public bool GetEnableStrictTypes()
    {
        return _enableStrictTypes;
    }

    public void SetEnableStrictTypes(bool value)
    {
        _enableStrictTypes = value;
    }

    public string? GetModuleName()
    {
        return _moduleName;
    }

    public void SetModuleName(string? value)
    {
        _moduleName = value;
    }
}
#pragma warning restore CS1591
