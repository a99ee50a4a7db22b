using App.Reflection.Proxies;

namespace Builders.Properties
{
    /// <summary>
    /// Handle to a registered generic interface, which can be closed over type arguments.
    /// </summary>
    internal interface SchemaDefinition : IMetadataBag
    {
    }

    /// <summary>
    /// Handle to a generic interface closed over type arguments.
    /// </summary>
    internal interface ResolvedDefinition : IMetadataBag
    {
    }

    /// <summary>
    /// Handle to a registered generic class, which can be closed over type arguments.
    /// </summary>
    internal interface OptionalDefinition : IMetadataBag
    {
    }
}
