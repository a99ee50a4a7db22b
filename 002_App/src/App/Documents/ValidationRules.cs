namespace App.Documents;

internal class ValidationRules
{
    /// <summary>
    /// The alias info of a schema. Every constraint is optional: nullable members use null for
    /// "not given", and IsNullable defaults to false.
    /// </summary>
    public string AliasedTypeName { get; set; }
    public string Format { get; set; }
    public bool IsNullable { get; set; }
    public int? MinLength { get; set; }
    public int? MaxLength { get; set; }
    public string Pattern { get; set; }
    public decimal? Minimum { get; set; }
    public decimal? Maximum { get; set; }
    public bool? ExclusiveMinimum { get; set; }
    public bool? ExclusiveMaximum { get; set; }
    /// <summary>
    /// Typed as object, so a default of any schema type fits without conversion.
    /// </summary>
    public object DefaultValue { get; set; }
    public string Description { get; set; }
}
