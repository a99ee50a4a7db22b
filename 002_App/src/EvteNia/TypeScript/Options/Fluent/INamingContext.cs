namespace EvteNia.TypeScript.Options.Fluent;

/// <summary>
/// Context passed to naming transformations
/// </summary>
public interface INamingContext
{
    /// <summary>
    /// Type name that the naming transformers work from.
    /// </summary>
    string TypeName { get; }

    string FileName { get; }

    string Path { get; }
}
