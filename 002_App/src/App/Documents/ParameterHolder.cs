namespace App.Documents;

/// <summary>
/// Details starts non-null, so IsEmpty reads false before any details are set.
/// </summary>
internal class ParameterHolder
{
    public ParameterDetails Details { get; set; } = new ParameterDetails();

    public bool IsRequired => Details.IsEmpty;
}
