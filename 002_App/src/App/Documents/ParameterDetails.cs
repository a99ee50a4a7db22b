using Microsoft.OpenApi.Models;

namespace App.Documents;

/// <summary>
/// Name and Location default to empty strings rather than null.
/// </summary>
internal class ParameterDetails
{
    public PathEntry DataType { get; set; }
    public string Name { get; set; } = "";
    public bool IsRequired { get; set; }
    public bool IsNullable { get; set; }
    public bool IsDeprecated { get; set; }
    public string Location { get; set; } = "";
    public OpenApiSchema Schema { get; set; }
    public OperationParameters Parameters { get; set; }

    /// <summary>
    /// A null Parameters counts as having none, so callers need no separate null check.
    /// </summary>
    public bool HasParameters => Parameters != null && Parameters.HasEntries;

    public string Format { get; set; }
    public PathEntry ItemType { get; set; }
}
