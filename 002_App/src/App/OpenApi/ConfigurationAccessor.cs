using System;
using App.Contracts;
using App.Reflection.Proxies;

namespace App.OpenApi;

/// <summary>
/// Implementation of IConstructorSelector that exposes the constructor generation settings of the engine options.
/// </summary>
internal class ConfigurationAccessor(IEngineOptions configuration) : IConstructorSelector
{
    /// <summary>
    /// Holds no state of its own; every read and write goes straight to the engine options.
    /// </summary>
    private readonly IEngineOptions configuration = configuration;

    /// <summary>
    /// Gets or sets the predicate function used to determine which types should have constructors generated.
    /// </summary>
    public Func<Type, bool> TypePredicate
    {
        // Reading returns whatever the options currently hold, including changes made elsewhere.
        get => configuration.TypeFilter;
        set => configuration.TypeFilter = value;
    }

    /// <summary>
    /// Gets or sets the function used to select the appropriate constructor for a given type.
    /// </summary>
    public Func<Type, System.Reflection.ConstructorInfo> ConstructorSelector
    {
        get => configuration.ConstructorSelector;
        set => configuration.ConstructorSelector = value;
    }
}
