/*
 * Holds mutable generation settings read by the generators. For example, JsDocGenerator uses the
 * documentation flag and the response wrapper name. Every setter stores its value without
 * validation.
 */
#pragma warning disable CS1591
using System;

namespace Codegen.Core;

/// <summary>
/// Settings that control how client code is generated.
/// </summary>
internal class GeneratorOptions
{
    /// <summary>
    /// Defaults to false, so operation comments come out empty until this is set.
    /// </summary>
    private bool _emitDocumentation;
    /// <summary>
    /// Defaults to 4 when never set; SetOptionsThreshold stores any value unchecked, including zero
    /// or negative.
    /// </summary>
    private int _optionsThreshold = 4;
    /// <summary>
    /// When set, return types are documented as Wrapper&lt;T&gt;.
    /// </summary>
    private string? _responseWrapper;
    private bool _enableStrictTypes;
    private string? _responseWrapperImport;

    /// <summary>
    /// Defaults to "BASE_URL" when never assigned.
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

    public int GetOptionsThreshold()
    {
        return _optionsThreshold;
    }

    public void SetOptionsThreshold(int value)
    {
        _optionsThreshold = value;
    }

    public string? GetResponseWrapper()
    {
        return _responseWrapper;
    }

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

    public string? GetResponseWrapperImport()
    {
        return _responseWrapperImport;
    }

    public void SetResponseWrapperImport(string? value)
    {
        _responseWrapperImport = value;
    }
}
#pragma warning restore CS1591
