using System;
using System.IO;
using App.OpenApi;
using App.Sync;
using Codegen.Angular;
using EvteNia.TypeScript.OpenApi.Angular.Options.Fluent;
using TypeScriptGeneration;

namespace EvteNia.TypeScript.OpenApi.Angular;

/// <summary>
/// Entry point for generating an Angular client from an OpenAPI specification
/// </summary>
public static class OpenApiAngularGeneration
{
    /// <summary>
    /// Builds the generation options and lets configure change them; nothing is read or written
    /// until Execute is called on the result. input is a file path, an http(s) URL or the
    /// document's text; output is the folder the client is written to.
    /// </summary>
    public static IOpenApiAngularGenerator Setup(string input, string output, Action<IOpenApiAngularFluentOptions> configure)
    {
        GenerationOptions options = new GenerationOptions();
        // A trailing separator is stripped first, so "out/" and "out" give the same folder.
        options.OutputDirectory = new DirectoryInfo(Path.TrimEndingDirectorySeparator(output));
        options.Format = App.Reflection.Proxies.OutputCasing.CamelCase;
        InjectableBuilder angularOptions = new InjectableBuilder();
        OperationFilterOptions openApiOptions = new OperationFilterOptions();
        configure?.Invoke(new TypeScriptGeneration.OpenApiAngularFluentOptions(new OptionsBuilder(options), angularOptions, openApiOptions));
        return new AngularGenerator(new OpenApiBootstrap(options, input, angularOptions, openApiOptions), input);
    }
}
