/*
 * Values are sequential, not powers of two, so Required | Nullable gives 3, the value of Readonly.
 */
namespace App.Documents;

internal enum TypeFlags
{
    None = 0,
    Required = 1,
    Nullable = 2,
    Readonly = 3,
    Deprecated = 4,
    Array = 5,
    Optional = 6,
    Default = 7,
    Extended = 8,
    Schema = 9,
    Parameter = 10,
    Response = 11,
    Example = 12,
    RequestBody = 13,
    Header = 14,
    SecurityScheme = 15,
    Link = 16,
    Callback = 17,
}
