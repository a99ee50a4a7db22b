namespace App.Documents;

/// <summary>
/// A single operation parameter; ElementType sits beside DataType for collection parameters.
/// </summary>
internal class ParameterDefinition
{
    public string Name { get; set; }
    public string Description { get; set; }
    public bool IsRequired { get; set; }
    public string Location { get; set; }
    public object DefaultValue { get; set; }
    public PathEntry DataType { get; set; }
    public PathEntry ElementType { get; set; }

    /// <summary>
    /// For a dictionary entry the value type's name, which the dictionary readers use under this
    /// name; the same value as Description.
    /// </summary>
    public string ValueTypeName { get => Description; set => Description = value; }
}
