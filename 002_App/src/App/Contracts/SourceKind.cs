namespace App.Contracts;

/// <summary>
/// Values start at 1, so default(SourceKind) is 0 and matches no member.
/// </summary>
enum SourceKind
{
    Low = 1,

    Medium = 2,

    High = 3,

    Critical = 4
}
