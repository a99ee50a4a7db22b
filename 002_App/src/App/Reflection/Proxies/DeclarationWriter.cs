namespace App.Reflection.Proxies;

/// <summary>
/// Writes the imports and top-level declarations of a generated file; each call returns the
/// writer, so calls chain.
/// </summary>
interface DeclarationWriter : IFluentTypes<DeclarationWriter>
{
}
