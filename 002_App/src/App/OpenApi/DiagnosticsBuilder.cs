/*
 * Fluent setters that write the verbose flag and the logging callback straight into the shared
 * engine options and return the builder for chaining. A null options object is rejected at
 * construction.
 */
using System;
using App.Contracts;
using App.Reflection.Proxies;
using EvteNia.TypeScript.Options.Fluent;

namespace App.OpenApi;

internal class DiagnosticsBuilder(IEngineOptions configuration) : IDiagnosticsBuilder
{
    private readonly IEngineOptions configuration = configuration ?? throw new System.ArgumentNullException(nameof(configuration));
    public IDiagnosticsBuilder EnableVerboseLogging(bool enable = true)
    {
        configuration.Verbose = enable;
        return this;
    }

    public IDiagnosticsBuilder WithLogger(Action<string> logger)
    {
        configuration.Logger = logger;
        return this;
    }
    }
