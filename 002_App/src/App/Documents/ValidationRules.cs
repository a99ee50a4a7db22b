namespace App.Documents;

internal class ValidationRules
{
    /// <summary>
    /// Every constraint is optional: nullable members use null for "not given", and Required
    /// defaults to false.
    /// </summary>
    public string Pattern { get; set; }
    public string Format { get; set; }
    public bool Required { get; set; }
    public int? MinLength { get; set; }
    public int? MaxLength { get; set; }
    public string Title { get; set; }
    public decimal? Minimum { get; set; }
    public decimal? Maximum { get; set; }
    public bool? ReadOnly { get; set; }
    public bool? WriteOnly { get; set; }
    /// <summary>
    /// Typed as object, so a default of any schema type fits without conversion.
    /// </summary>
    public object DefaultValue { get; set; }
    public string Description { get; set; }
}
