using System;

namespace EvteNia.TypeScript.Options.Fluent.Contexts;

/// <summary>
/// Covariant: a context for derived options also serves where base options are expected.
/// </summary>
public interface IFileManagementContext<out TOptions>
{
	/// <summary>
	///     Configures file management options.
	/// </summary>
	/// <param name="configure">An Action delegate for adding file management options.</param>
	/// <returns>The <typeparamref name="TOptions"/> containing the file management options.</returns>
	TOptions WithFileManagement(Action<IFileManagementBuilder> configure);
}
