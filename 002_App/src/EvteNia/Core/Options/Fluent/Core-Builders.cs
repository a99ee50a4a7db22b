using System;
using EvteNia.TypeScript.Options.Fluent;

namespace EvteNia.Core.Options.Fluent
{
    /// <summary>
    /// Builder interface for configuring diagnostics settings.
    /// </summary>
    public interface IDiagnosticsBuilder
    {
        /// <summary>
        /// Sets the logger for parsing and generation diagnostics.
        /// </summary>
        /// <param name="logger">Logger function that receives diagnostic messages.</param>
        /// <returns>The builder for chaining.</returns>
        IDiagnosticsBuilder WithLogger(Action<string> logger);

        /// <summary>
        /// Enables verbose logging of parsing and generation.
        /// </summary>
        /// <returns>The builder for chaining.</returns>
        IDiagnosticsBuilder Verbose();
    }

    /// <summary>
    /// Builder interface for configuring file management settings.
    /// </summary>
    public interface IFileManagementBuilder
    {
        /// <summary>
        /// Clean destination directory before generation.
        /// </summary>
        /// <returns>The builder for chaining.</returns>
        IFileManagementBuilder CleanDestination();

        /// <summary>
        /// Clean specific directories before generation.
        /// </summary>
        /// <param name="directories">The directories to clean.</param>
        /// <returns>The builder for chaining.</returns>
        IFileManagementBuilder CleanDirectories(params string[] directories);

        /// <summary>
        /// Always overwrite files.
        /// </summary>
        /// <returns>The builder for chaining.</returns>
        IFileManagementBuilder AlwaysOverwrite();

        /// <summary>
        /// Only overwrite files when the OpenApi Model changed
        /// </summary>
        /// <returns>The builder for chaining.</returns>
        IFileManagementBuilder OnlyWhenModelChanged();

        /// <summary>
        /// Only set new files.
        /// </summary>
        /// <returns>The builder for chaining.</returns>
        IFileManagementBuilder OnlyWhenNew();
    }
    /// <summary>
    /// Naming context that can also look up metadata values by key, for code that needs more than
    /// the base context offers.
    /// </summary>
    public interface IMetadataNamingContext : INamingContext
    {
        /// <summary>
        /// Returns the metadata value stored under the given key. The return type allows null, so
        /// callers must handle a null result rather than assume every key has a value, and must
        /// cast the object to the type they expect.
        /// </summary>
        object? GetMetadata(string key);
    }
}
