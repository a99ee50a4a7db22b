namespace Abstractions;

/// <summary>
/// Body is a member here, unlike in ParameterLocation2.
/// </summary>
internal enum ParamKind
{
    Path = 0,
    Query = 1,
    Header = 2,
    Cookie = 3,
    Body = 4,
}
