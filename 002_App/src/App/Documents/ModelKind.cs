namespace App.Documents;

/// <summary>
/// Interface is zero, so an unset ModelKind defaults to Interface.
/// </summary>
internal enum ModelKind
{
    Interface = 0,
    Class = 1,
    Record = 2,
    Tuple = 3,
    String = 4,
    Number = 5,
    Boolean = 6,
    ConstObject = 7,
    Unknown = 8,
    /// <summary>
    /// Integer and number enums are both registered as Number, and the emitters read it as
    /// Integer.
    /// </summary>
    Integer = Number,
    /// <summary>
    /// Mixed-type enums are registered as ConstObject.
    /// </summary>
    Mixed = ConstObject,
}
