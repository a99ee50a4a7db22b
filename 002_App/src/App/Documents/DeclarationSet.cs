using App.Reflection.Proxies;

namespace App.Documents;

/// <summary>
/// Configures one generated file of free declarations: its path, its imports and declarations,
/// and its names. Self-typed base interfaces keep each call returning DeclarationSet, so calls
/// chain.
/// </summary>
interface DeclarationSet : IConventionBuilder<DeclarationSet>, IGenericBuilder<DeclarationSet>, INameBuilder<DeclarationSet>
{
}
