namespace App.Documents;

/// <summary>
/// The dictionary info of a schema: its key and value type names and their resolved types.
/// </summary>
internal class ParameterDefinition
{
    public string KeyTypeName { get; set; }
    public string Description { get; set; }
    public bool IsNullable { get; set; }
    public string Location { get; set; }
    public object DefaultValue { get; set; }
    public PathEntry KeyType { get; set; }
    public PathEntry ValueType { get; set; }

    /// <summary>
    /// For a dictionary entry the value type's name, which the dictionary readers use under this
    /// name; the same value as Description.
    /// </summary>
    public string ValueTypeName { get => Description; set => Description = value; }
}
