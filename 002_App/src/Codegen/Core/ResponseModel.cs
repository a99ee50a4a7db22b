#pragma warning disable CS1591
using App.Reflection.Proxies;

namespace Codegen.Core;

/// <summary>
/// The request body of an operation, taken from its body parameter.
/// </summary>
internal class ResponseModel
{
    public bool IsRequired { get; set; }
    public string Description { get; set; } = string.Empty;
    public string ContentType { get; set; } = string.Empty;
    public bool HasParameters { get; set; }

    /// <summary>
    /// Type of the body, when known apart from the body parameter.
    /// </summary>
    public string? TypeName { get; set; }

    public IMetadataBag? Schema { get; set; }

    public IMetadataBag? GetSchema() => Schema;
}
#pragma warning restore CS1591
