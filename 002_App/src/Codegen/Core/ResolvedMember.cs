#pragma warning disable CS1591
namespace Codegen.Core;

/// <summary>
/// A resolved method name together with the strategy it was resolved with.
/// </summary>
internal class ResolvedMember
{
    public string Name { get; set; } = string.Empty;
    public ParametersParseResult Strategy { get; set; } = new();
}
#pragma warning restore CS1591
