/*
 * Drives one generation run: logs the start, starts the timer, optionally loads a single assembly
 * from disk and gathers every file descriptor. It can then validate that all referenced types are
 * produced, hands the descriptors to the file writer and logs the elapsed time. For an
 * assembly-file host, options.Assemblies is replaced before descriptors are requested; TypeSource
 * reads that list for this host. Validation throws before SyncFiles, so a failed check writes
 * nothing in this run.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using App.Contracts;
using App.Reflection.Proxies;

namespace App.Sync
{
    class GenerationRunner : IStartable
    {
        readonly ICompletionNotifier stopWatch;
        readonly IOutputWriter generatorOutput;
        readonly IFileStore fileStore;
        readonly IAssemblyLoader assemblyLoader;
        readonly ITypeListProvider typeListProvider;
        readonly IEngineOptions options;
        readonly ITypeGraphBuilder typeGraphBuilder;
        readonly IMemberSource memberSource;
        readonly IMemberConsumer fileWriter;

        public GenerationRunner(ICompletionNotifier stopWatch, IOutputWriter generatorOutput, IFileStore fileStore, IAssemblyLoader assemblyLoader, ITypeListProvider typeListProvider, IEngineOptions options, ITypeGraphBuilder typeGraphBuilder, IMemberSource memberSource, IMemberConsumer fileWriter)
        {
            this.stopWatch = stopWatch;
            this.generatorOutput = generatorOutput;
            this.fileStore = fileStore;
            this.assemblyLoader = assemblyLoader;
            this.typeListProvider = typeListProvider;
            this.options = options;
            this.memberSource = memberSource;
            this.typeGraphBuilder = typeGraphBuilder;
            this.fileWriter = fileWriter;
        }

        public void Run()
        {
            generatorOutput.LogInfo("Starting generation.", false);

            stopWatch.Start();

            if (options.Host == SourceKind.AssemblyFile)
            {
                var assemblyBytes = fileStore.ReadBytes(options.SourceFilePath);

                // Clearing first leaves exactly the one loaded assembly, discarding any configured
                // before.
                options.Assemblies.Clear();
                options.Assemblies.Add(assemblyLoader.LoadAssembly(assemblyBytes));
            }

            // Materialized once so validation and syncing see the same descriptors and the source
            // is not enumerated twice.
            var fileContents = memberSource.GetTypeDescriptors().ToList();

            if (options.Writer == LoadOrder.Validated)
            {
                Validate(fileContents, typeListProvider.GetGeneratedTypes());
            }

            fileWriter.SyncFiles(fileContents);

            generatorOutput.LogInfo($"Execution time: {stopWatch.ElapsedMilliseconds} milliseconds.", true);
            generatorOutput.LogInfo("Executed successfully.", false);
        }

        void Validate(IEnumerable<TypeDescriptor> fileContents, IEnumerable<Type> customTypes)
        {
            // The result maps each affected type to the types it needs that are missing; an empty
            // result lets the run continue.
            var missingTypes = typeGraphBuilder.BuildDependencyGraph(fileContents, customTypes);

            if (missingTypes.Any())
            {
                System.Text.StringBuilder builder = new System.Text.StringBuilder();

                builder.AppendLine("Validation failed due to missing types.");

                // Counts are not deduplicated: if A misses X and Y and B misses X, the report
                // gives 3 missing and 2 affected types.
                builder.AppendLine("Total missing types: " + missingTypes.SelectMany(o => o.Value).Count().ToString());

                builder.AppendLine("Total affected types: " + missingTypes.Count.ToString());

                builder.AppendLine("Types affected: " + string.Join(",", missingTypes.Select(o => o.Key.FullName)) + ".");

                builder.AppendLine();

                foreach (var item in missingTypes)
                {
                    builder.AppendLine("Affected type: " + item.Key.FullName);

                    builder.AppendLine("Missing types: " + string.Join(",", item.Value.Select(o => o.FullName)) + ".");

                    builder.AppendLine();
                }

                builder.AppendLine("Generation aborted.");

                // The exception ends Run before files are synced and before the success lines are
                // logged.
                throw new InvalidOperationException(builder.ToString());
            }
        }
    }
}
