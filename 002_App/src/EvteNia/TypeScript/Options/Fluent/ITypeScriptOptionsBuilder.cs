namespace EvteNia.TypeScript.Options.Fluent;

/// <summary>
/// Builder for the layout of the generated TypeScript files
/// </summary>
public interface ITypeScriptOptionsBuilder
{
    /// <summary>
    /// Adds an index.ts that re-exports each folder, plus a root index.ts over all of them.
    /// </summary>
    ITypeScriptOptionsBuilder WithTypesBarrel();
}
