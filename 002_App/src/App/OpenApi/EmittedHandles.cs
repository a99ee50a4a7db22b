using App.Reflection.Proxies;

namespace App.OpenApi
{
    /// <summary>
    /// Handle to a registered class.
    /// </summary>
    internal interface EmittedNode : IMetadataBag
    {
    }

    /// <summary>
    /// Handle to a registered enum.
    /// </summary>
    internal interface EmittedClass : IMetadataBag
    {
    }

    /// <summary>
    /// Handle to a registered interface; it can be listed as an interface another model
    /// implements.
    /// </summary>
    internal interface EmittedMethod : IMetadataBag
    {
    }

    /// <summary>
    /// Handle to a generic class closed over type arguments.
    /// </summary>
    internal interface EmittedProperty : IMetadataBag
    {
    }
}
