using System.Diagnostics;
using EvteNia.TypeScript.OpenApi.Angular;
using EvteNia.TypeScript.OpenApi.Angular.Options.Fluent;

namespace EvteNia.OpenApi.Angular.Tests;

/// <summary>
/// Runs a generation into a fresh folder and reads back what it wrote.
/// </summary>
internal static class Generator
{
    public static string TestData(string name) => Path.Combine(AppContext.BaseDirectory, "TestData", name);

    public static string NewFolder() => Directory.CreateTempSubdirectory("evtenia-").FullName;

    /// <summary>
    /// Generates through the library's entry point, as the program calls it.
    /// </summary>
    public static Dictionary<string, string> Run(string input, Action<IOpenApiAngularFluentOptions>? configure = null, string? output = null)
    {
        output ??= NewFolder();
        OpenApiAngularGeneration.Setup(input, output, options => configure?.Invoke(options)).Execute();
        return Read(output);
    }

    /// <summary>
    /// Files by their path relative to the folder, with forward slashes; the engine writes some
    /// lines with CRLF, so line endings are read as LF.
    /// </summary>
    public static Dictionary<string, string> Read(string folder) =>
        Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
            .ToDictionary(f => Path.GetRelativePath(folder, f).Replace('\\', '/'), f => File.ReadAllText(f).ReplaceLineEndings("\n"));

    /// <summary>
    /// Starts the program itself in its own process, since it ends with Environment.Exit on bad input.
    /// </summary>
    public static (int ExitCode, string Output, string Error) RunProgram(params string[] args)
    {
        var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "EvteNia.OpenApi.Angular.Runner.dll"));
        foreach (var arg in args)
        {
            start.ArgumentList.Add(arg);
        }
        using var process = Process.Start(start)!;
        var output = process.StandardOutput.ReadToEndAsync();
        var error = process.StandardError.ReadToEnd();
        process.WaitForExit();
        return (process.ExitCode, output.Result, error);
    }
}
