/*
 * Entry points that turn a source (schema objects, assemblies, a spec file path or a set of types)
 * into a populated GenerationOptions and hand it to a runner. Each overload creates fresh options,
 * sets the source field and Host kind, and wraps the options in an OptionsBuilder. It then lets
 * the optional configure callback work on them and passes the same options instance to the
 * runner's constructor. Overloads that take an output path also set OutputDirectory and CamelCase
 * format, and return a ProviderBootstrap or ScanBuilder. Overloads without a path leave both unset
 * and return a SyncRunner or CallbackScanBuilder.
 */
namespace App.Contracts
{
    internal static class ScanStarter
    {
        public static IResettable Scan(App.Reflection.Proxies.SchemaDefinition schema, string outputPath, System.Action<EvteNia.TypeScript.Options.Fluent.IOptions> configure = null)
        {
            App.Sync.GenerationOptions options = new App.Sync.GenerationOptions();
            options.Handlers = new System.Collections.Generic.List<App.OpenApi.ModelBuilder>(){(App.OpenApi.ModelBuilder)schema};
            options.OutputDirectory = new System.IO.DirectoryInfo(TrimTrailingSeparator(outputPath));
            options.Format = App.Reflection.Proxies.OutputCasing.CamelCase;
            options.Host = SourceKind.Schemas;
            App.OpenApi.OptionsBuilder builder = new App.OpenApi.OptionsBuilder(options);
            // The callback receives the builder that was given these same options. It runs after
            // every default above is written and before the runner is built, so it can override
            // Format or the directory. A null callback keeps the defaults.
            if (configure != null) configure.Invoke(builder);
            return new App.Sync.ProviderBootstrap(options);
        }

        /// <summary>
        /// Without an output path, OutputDirectory and Format keep whatever GenerationOptions
        /// starts with, and the caller receives a SyncRunner as IOutParamSource.
        /// </summary>
        public static IOutParamSource Scan(App.Reflection.Proxies.SchemaDefinition schema, System.Action<EvteNia.TypeScript.Options.Fluent.IOptions> configure = null)
        {
            App.Sync.GenerationOptions options = new App.Sync.GenerationOptions();
            options.Handlers = new System.Collections.Generic.List<App.OpenApi.ModelBuilder>(){(App.OpenApi.ModelBuilder)schema};
            options.Host = SourceKind.Schemas;
            App.OpenApi.OptionsBuilder builder = new App.OpenApi.OptionsBuilder(options);
            if (configure != null) configure.Invoke(builder);
            return new App.Sync.SyncRunner(options);
        }

        public static IResettable Scan(System.Collections.Generic.IEnumerable<App.Reflection.Proxies.SchemaDefinition> schemas, string outputPath, System.Action<EvteNia.TypeScript.Options.Fluent.IOptions> configure = null)
        {
            // Enumerable.Cast is lazy, and ToList forces it here, copying into a new list. A null
            // schemas argument throws ArgumentNullException, and an element that is not a
            // ModelBuilder throws InvalidCastException at this line. Cast applies only reference
            // and unboxing conversions, not user-defined ones.
            System.Collections.Generic.List<App.OpenApi.ModelBuilder> models = System.Linq.Enumerable
                .ToList(System.Linq.Enumerable.Cast<App.OpenApi.ModelBuilder>(schemas));
            App.Sync.GenerationOptions options = new App.Sync.GenerationOptions();
            options.Handlers = models;
            options.OutputDirectory = new System.IO.DirectoryInfo(TrimTrailingSeparator(outputPath));
            options.Format = App.Reflection.Proxies.OutputCasing.CamelCase;
            options.Host = SourceKind.Schemas;
            App.OpenApi.OptionsBuilder builder = new App.OpenApi.OptionsBuilder(options);
            if (configure != null) configure.Invoke(builder);
            return new App.Sync.ProviderBootstrap(options);
        }

        public static IOutParamSource Scan(System.Collections.Generic.IEnumerable<App.Reflection.Proxies.SchemaDefinition> schemas,
            System.Action<EvteNia.TypeScript.Options.Fluent.IOptions> configure = null)
        {
            System.Collections.Generic.List<App.OpenApi.ModelBuilder> models = System.Linq.Enumerable
                .ToList(System.Linq.Enumerable.Cast<App.OpenApi.ModelBuilder>(schemas));
            App.Sync.GenerationOptions options = new App.Sync.GenerationOptions();
            options.Handlers = models;
            options.Host = SourceKind.Schemas;
            App.OpenApi.OptionsBuilder builder = new App.OpenApi.OptionsBuilder(options);
            if (configure != null) configure.Invoke(builder);
            return new App.Sync.SyncRunner(options);
        }

        public static IResettable Scan(System.Reflection.Assembly assembly, string outputPath,
            System.Action<EvteNia.TypeScript.Options.Fluent.IOptions> configure = null)
        {
            App.Sync.GenerationOptions options = new App.Sync.GenerationOptions();
            // The assembly is wrapped as is, so a null argument yields a one-element list holding
            // null.
            options.Assemblies = new System.Collections.Generic.List<System.Reflection.Assembly>() {assembly};
            options.OutputDirectory = new System.IO.DirectoryInfo(TrimTrailingSeparator(outputPath));
            options.Format = App.Reflection.Proxies.OutputCasing.CamelCase;
            options.Host = SourceKind.Assemblies;
            App.OpenApi.OptionsBuilder builder = new App.OpenApi.OptionsBuilder(options);
            if (configure != null) configure.Invoke(builder);
            return new App.Sync.ProviderBootstrap(options);
        }

        public static IResettable Scan(System.Collections.Generic.IEnumerable<System.Reflection.Assembly> assemblies, string outputPath,
            System.Action<EvteNia.TypeScript.Options.Fluent.IOptions> configure = null)
        {
            App.Sync.GenerationOptions options = new App.Sync.GenerationOptions();
            // A null assemblies argument is not an error here: it becomes an empty list, so
            // Assemblies is never null for this overload. A non-null sequence is copied into a new
            // list.
            System.Collections.Generic.List<System.Reflection.Assembly> assemblyList = assemblies != null
                ? System.Linq.Enumerable.ToList(assemblies)
                : null;
            if (assemblyList == null)
                assemblyList = new System.Collections.Generic.List<System.Reflection.Assembly>();
            options.Assemblies = assemblyList;
            options.OutputDirectory = new System.IO.DirectoryInfo(TrimTrailingSeparator(outputPath));
            options.Format = App.Reflection.Proxies.OutputCasing.CamelCase;
            options.Host = SourceKind.Assemblies;
            App.OpenApi.OptionsBuilder builder = new App.OpenApi.OptionsBuilder(options);
            if (configure != null) configure.Invoke(builder);
            return new App.Sync.ProviderBootstrap(options);
        }

        public static IOutParamSource Scan(System.Reflection.Assembly assembly,
            System.Action<EvteNia.TypeScript.Options.Fluent.IOptions> configure = null)
        {
            App.Sync.GenerationOptions options = new App.Sync.GenerationOptions();
            options.Assemblies = new System.Collections.Generic.List<System.Reflection.Assembly> {assembly};
            options.Host = SourceKind.Assemblies;
            App.OpenApi.OptionsBuilder builder = new App.OpenApi.OptionsBuilder(options);
            if (configure != null) configure.Invoke(builder);
            return new App.Sync.SyncRunner(options);
        }

        /// <summary>
        /// Same null-to-empty handling as the path-taking assemblies overload, but no
        /// OutputDirectory or Format is set.
        /// </summary>
        public static IOutParamSource Scan(System.Collections.Generic.IEnumerable<System.Reflection.Assembly> assemblies,
            System.Action<EvteNia.TypeScript.Options.Fluent.IOptions> configure = null)
        {
            App.Sync.GenerationOptions options = new App.Sync.GenerationOptions();
            System.Collections.Generic.List<System.Reflection.Assembly> assemblyList = assemblies != null
                ? System.Linq.Enumerable.ToList(assemblies)
                : null;
            if (assemblyList == null)
                assemblyList = new System.Collections.Generic.List<System.Reflection.Assembly>();
            options.Assemblies = assemblyList;
            options.Host = SourceKind.Assemblies;
            App.OpenApi.OptionsBuilder builder = new App.OpenApi.OptionsBuilder(options);
            if (configure != null) configure.Invoke(builder);
            return new App.Sync.SyncRunner(options);
        }

        /// <summary>
        /// Generates from an OpenAPI document file. The spec path goes into the SourceFilePath option,
        /// not the output folder, and the result flushes in batches.
        /// </summary>
        public static App.Sync.IBatchFlusher Scan(string specPath, string outputPath,
            System.Action<EvteNia.TypeScript.Options.Fluent.IOptions> configure = null)
        {
            // Only the path string is stored; the file is neither opened nor checked here.
            App.Sync.GenerationOptions options = new App.Sync.GenerationOptions();
            options.SourceFilePath = specPath;
            options.OutputDirectory = new System.IO.DirectoryInfo(TrimTrailingSeparator(outputPath));
            options.Format = App.Reflection.Proxies.OutputCasing.CamelCase;
            options.Host = SourceKind.SpecFile;
            App.OpenApi.OptionsBuilder builder = new App.OpenApi.OptionsBuilder(options);
            if (configure != null) configure.Invoke(builder);
            // ScanBuilder is a ProviderBootstrap that also implements IBatchFlusher, the type
            // returned to the caller.
            return new TypeScriptGeneration.ScanBuilder(options);
        }

        public static App.Sync.IBatchProcessor Scan(string specPath,
            System.Action<EvteNia.TypeScript.Options.Fluent.IOptions> configure = null)
        {
            App.Sync.GenerationOptions options = new App.Sync.GenerationOptions();
            options.SourceFilePath = specPath;
            options.Host = SourceKind.SpecFile;
            App.OpenApi.OptionsBuilder builder = new App.OpenApi.OptionsBuilder(options);
            if (configure != null) configure.Invoke(builder);
            // CallbackScanBuilder derives from SyncRunner and adds a Watch that takes a result
            // callback.
            return new TypeScriptGeneration.CallbackScanBuilder(options);
        }

        public static IResettable Scan(System.Collections.Generic.IEnumerable<System.Type> types, string outputPath,
            System.Action<EvteNia.TypeScript.Options.Fluent.IOptions> configure = null)
        {
            App.Sync.GenerationOptions options = new App.Sync.GenerationOptions();
            // ToList copies the types into a new list, so later changes to the caller's sequence
            // don't reach the options. A null argument throws ArgumentNullException.
            options.Types = System.Linq.Enumerable.ToList(types);
            options.OutputDirectory = new System.IO.DirectoryInfo(outputPath);
            options.Format = App.Reflection.Proxies.OutputCasing.CamelCase;
            options.Host = SourceKind.Types;
            App.OpenApi.OptionsBuilder builder = new App.OpenApi.OptionsBuilder(options);
            if (configure != null) configure.Invoke(builder);
            return new App.Sync.ProviderBootstrap(options);
        }

        public static IOutParamSource Scan(System.Collections.Generic.IEnumerable<System.Type> types,
            System.Action<EvteNia.TypeScript.Options.Fluent.IOptions> configure = null)
        {
            App.Sync.GenerationOptions options = new App.Sync.GenerationOptions();
            options.Types = System.Linq.Enumerable.ToList(types);
            options.Host = SourceKind.Types;
            App.OpenApi.OptionsBuilder builder = new App.OpenApi.OptionsBuilder(options);
            if (configure != null) configure.Invoke(builder);
            return new App.Sync.SyncRunner(options);
        }

        /// <summary>
        /// Removes exactly one trailing DirectorySeparatorChar. On Linux "out/" becomes "out" and
        /// "out//" becomes "out/". The alternate separator is not checked, so on Windows "out/" is
        /// returned unchanged. A null path throws NullReferenceException at EndsWith.
        /// </summary>
        private static string TrimTrailingSeparator(string path)
        {
            string value = path;
            char separator = System.IO.Path.DirectorySeparatorChar;
            // A path whose last character isn't the separator is returned as the same instance.
            if (!value.EndsWith(separator.ToString())) return path;
            return path.Substring(0, path.Length - 1);
        }
    }
}
