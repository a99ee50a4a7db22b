/*
 * Fluent setters that record output-file choices in the shared engine options: a flag, a list of
 * directory names and one OutputCasing mode. AlwaysOverwrite, OnlyWhenModelChanged and OnlyWhenNew
 * are shortcuts for WriteMode with fixed values, so whichever mode call runs last wins.
 */
using System;
using App.Contracts;
using App.Reflection.Proxies;
using EvteNia.TypeScript.Options.Fluent;

namespace App.OpenApi;

internal class FileManagementBuilder(IEngineOptions configuration) : IFileManagementBuilder
{
    private readonly IEngineOptions configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));

    public IFileManagementBuilder CleanDestination(bool clean = true)
    {
        configuration.IsEnabled = clean;
        return this;
    }

    public IFileManagementBuilder CleanDirectories(params string[] directories)
    {
        // Each name is appended in the order given, and an empty call adds nothing.
        foreach (var directory in directories)
            configuration.Names.Add(directory);
        return this;
    }

    public IFileManagementBuilder WriteMode(OutputCasing mode)
    {
        configuration.Format = mode;
        return this;
    }

    public IFileManagementBuilder AlwaysOverwrite()
    {
        configuration.Format = OutputCasing.Overwrite;
        return this;
    }

    public IFileManagementBuilder OnlyWhenModelChanged()
    {
        configuration.Format = OutputCasing.UpdateOnly;
        return this;
    }

    public IFileManagementBuilder OnlyWhenNew()
    {
        configuration.Format = OutputCasing.New;
        return this;
        }
}
