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
    Reference = 6,
    ClrType = 7,
    Array = 8,
    Record = 9,
    Named = 10,
    /// <summary>
    /// Same value as Named: both are written as the bare name.
    /// </summary>
    Primitive = Named,
}
