using Microsoft.OpenApi.Models;

namespace App.Documents;

/// <summary>
/// The resolved type details of a parameter or response. Name and Description default to empty
/// strings rather than null.
/// </summary>
internal class ParameterDetails
{
    public PathEntry DataType { get; set; }
    public string Name { get; set; } = "";
    public bool IsEmpty { get; set; }
    public bool IsArray { get; set; }
    public bool IsNullable { get; set; }
    public string Description { get; set; } = "";
    public OpenApiSchema Schema { get; set; }
    public OperationParameters Parameters { get; set; }

    /// <summary>
    /// A null Parameters counts as having none, so callers need no separate null check.
    /// </summary>
    public bool HasParameters => Parameters != null && Parameters.HasEntries;

    public string ItemTypeName { get; set; }
    public PathEntry ItemType { get; set; }
}
