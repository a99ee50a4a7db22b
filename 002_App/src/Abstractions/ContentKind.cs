namespace Abstractions;

/// <summary>
/// Json is zero, so an unset ContentKind is Json.
/// </summary>
internal enum ContentKind
{
    Json = 0,
    Text = 1,
    Blob = 2,
    ArrayBuffer = 3,
    FormData = 4,
    UrlEncoded = 5,
}
