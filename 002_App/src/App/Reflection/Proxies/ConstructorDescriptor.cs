using System.Collections.Generic;
using System.Reflection;
using App.Contracts;

namespace App.Reflection.Proxies;

/// <summary>
/// Represents TypeScript constructor parameters and additional code needed for class generation.
/// </summary>
internal class ConstructorDescriptor
{
    /// <summary>
    /// Gets or sets the constructor parameters.
    /// </summary>
    public ParameterInfo[] Parameters { get; set; }

    /// <summary>
    /// Gets or sets additional TypeScript code and imported models/constructors.
    /// </summary>
    public ElementMetadata Signature { get; set; }

    /// <summary>
    /// Gets or sets the properties that need to be imported.
    /// </summary>
    public IEnumerable<PropertyInfo> Properties { get; set; }
}
