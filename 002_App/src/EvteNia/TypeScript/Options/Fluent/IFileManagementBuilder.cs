using App.Reflection.Proxies;

namespace EvteNia.TypeScript.Options.Fluent;

/// <summary>
/// Builder for the handling of output files and directories
/// </summary>
public interface IFileManagementBuilder
{
    /// <summary>
    /// Cleaning is turned on when called with no argument.
    /// </summary>
    IFileManagementBuilder CleanDestination(bool clean = true);

    IFileManagementBuilder CleanDirectories(params string[] directories);

    IFileManagementBuilder WriteMode(OutputCasing mode);

    IFileManagementBuilder AlwaysOverwrite();

    IFileManagementBuilder OnlyWhenModelChanged();

    IFileManagementBuilder OnlyWhenNew();
}
