namespace App.Contracts;

/// <summary>
/// Values start at 1, so default(SourceKind) is 0 and matches no member.
/// </summary>
enum SourceKind
{
    Low = 1,

    Medium = 2,

    High = 3,

    Critical = 4,

    Assemblies = 5,

    Document = 6,

    ModelTypes = 7,

    AssemblyFile = 8,

    /// <summary>
    /// The names ScanStarter sets: schemas are read as a document, types as model types, and a
    /// spec file path is loaded like an assembly file.
    /// </summary>
    Schemas = Document,

    Types = ModelTypes,

    SpecFile = AssemblyFile
}
