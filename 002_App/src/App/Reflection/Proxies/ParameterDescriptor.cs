using System;

namespace App.Reflection.Proxies;

/// <summary>
/// Describes a single TypeScript constructor parameter.
/// </summary>
internal class ParameterDescriptor
{
    /// <summary>
    /// Gets or sets the parameter name.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets whether the parameter is optional.
    /// </summary>
    public bool IsOptional { get; set; }

    /// <summary>
    /// Gets or sets the default value text.
    /// </summary>
    public string DefaultValue { get; set; }

    /// <summary>
    /// Gets or sets the parameter type.
    /// </summary>
    public Type ParameterType { get; set; }

    /// <summary>
    /// Gets or sets the parameter modifiers.
    /// </summary>
    public string[] Modifiers { get; set; }
}
