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
}
