/*
 * Writes generated results to disk and reports what happened. SyncFiles first creates the output
 * directory and, if enabled, appends barrel index.ts files. It then writes each entry whose status
 * asks for it and, when cleanup is on, hands the cleaner each output folder together with the full
 * list of result paths. Counts are logged last. The completion notifier is marked successful only
 * at the very end, so an exception in any earlier step leaves it unmarked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using App.Contracts;
using App.Reflection.Proxies;

namespace App.Sync
{
    internal class FileSyncer(
        ICompletionNotifier timer, IStringSequenceFilter generationCleaner, 
        IFileStore fileStore, IOutputWriter generationLogger,
        IEngineOptions generationParameters) : IMemberConsumer
    {
        public void SyncFiles(IEnumerable<TypeDescriptor> generationResults)
        {            
            // Only the directory creation is guarded. The barrel and cleanup steps read
            // OutputDirectory.FullName directly and need it set.
            if (generationParameters.OutputDirectory != null)
            {
                fileStore.CreateDirectory(generationParameters.OutputDirectory.FullName);
            }
            
            // Materialized once so the input is enumerated a single time and barrels can be
            // appended.
            var results = generationResults.ToList();

            // Barrels join the results before writing, so they are logged, counted and kept by
            // the cleaner like every other file.
            if (generationParameters.TypesBarrel)
            {
                results.AddRange(CreateBarrels(results));
            }

            foreach (var generationResult in results)
            {
                var generationAction = generationResult.WriteStatus;
                var fileName = generationResult.FilePath;

                // Only entries with ShouldWrite set are written to disk. FileExists then decides
                // whether the log says Updated or Created.
                if (generationAction.ShouldWrite)
                {
                    fileStore.WriteAllText(fileName, generationResult.Content);

                    if (generationAction.FileExists)
                    {
                        generationLogger.LogInfo(string.Concat("Updated ", fileName), true);
                    }
                    else
                    {
                        generationLogger.LogInfo(string.Concat("Created ", fileName), true);
                    }
                }
                else
                {
                    generationLogger.LogInfo(string.Concat("Skipped ", fileName), true);
                }
            }

            var deletedFilesCount = 0;

            // Cleanup runs when IsEnabled is set or any folder names are given. The same flag
            // later decides whether the deleted count is logged.
            var actionDeletedAndClearFoldersEnabled = generationParameters.IsEnabled ||
                                                      generationParameters.Names.Any();

            if (actionDeletedAndClearFoldersEnabled)
            {
                // With no names, the whole output directory is cleaned. Otherwise each name is
                // combined under it, so output /out with names api and models gives /out/api and
                // /out/models. Path.Combine returns a rooted name unchanged.
                var foldersToClear = !generationParameters.Names.Any()
                    ? new List<string> { generationParameters.OutputDirectory.FullName }
                    : generationParameters.Names.Select(NormalizeOutPutFolderPrefix).ToList();
                
                // Every result path, including skipped entries and barrels, is passed to the
                // cleaner for each folder.
                var filesForGeneration = results.Select(pair => pair.FilePath).ToList();

                foreach (var outputFolder in foldersToClear)
                {
                    deletedFilesCount += generationCleaner.CleanDirectory(outputFolder, filesForGeneration).Count();
                }
            }

            // Created means written and not FileExists, and updated means written and FileExists.
            // Skipped entries count only toward the total.
            var creationFilesCount = results.Count(pair => pair.WriteStatus.ShouldWrite && !pair.WriteStatus.FileExists);
            var updateFilesCount = results.Count(pair => pair.WriteStatus.ShouldWrite && pair.WriteStatus.FileExists);

            generationLogger.LogInfo($"Files are updated - {DateTime.Now}", false);
            generationLogger.LogInfo($"Total files: {results.Count}", false);
            generationLogger.LogInfo($"Created files: {creationFilesCount}", false);

            // The updated count is left out of the log when Format is OnlyActualActions, while the
            // created count is always logged.
            if (generationParameters.Format != OutputCasing.OnlyActualActions)
            {
                generationLogger.LogInfo($"Updated files: {updateFilesCount}", false);
            }

            if (actionDeletedAndClearFoldersEnabled)
            {
                generationLogger.LogInfo($"Deleted files: {deletedFilesCount}", false);
            }

            timer.UpdateSuccessStatus();
        }

        /// <summary>
        /// An index.ts per folder of generated files, exporting each file of that folder, and a
        /// root index.ts exporting the root files and each folder's index.
        /// </summary>
        private List<TypeDescriptor> CreateBarrels(List<TypeDescriptor> results)
        {
            var root = generationParameters.OutputDirectory.FullName;
            var barrels = new List<TypeDescriptor>();
            var rootExports = new List<string>();

            // Groups results by the directory of each path. Example: root /out with /out/A.ts and
            // /out/models/User.ts gives a root group and a models group. The models group gets
            // /out/models/index.ts exporting ./User, and the root index exports ./A and ./models.
            foreach (var folder in results.GroupBy(result => Path.GetDirectoryName(result.FilePath)))
            {
                var exports = folder.Select(result => "./" + Path.GetFileNameWithoutExtension(result.FilePath)).ToList();
                // Backslashes become slashes so export paths read the same on every OS. A nested
                // folder such as a/b is exported straight from the root index as ./a/b.
                var relativeFolder = Path.GetRelativePath(root, folder.Key).Replace('\\', '/');

                if (relativeFolder == ".")
                {
                    rootExports.AddRange(exports);
                    continue;
                }

                barrels.Add(CreateBarrel(Path.Combine(folder.Key, "index.ts"), exports));
                rootExports.Add("./" + relativeFolder);
            }

            barrels.Add(CreateBarrel(Path.Combine(root, "index.ts"), rootExports));
            return barrels;
        }

        /// <summary>
        /// Barrels are always written; FileExists only tells the log whether the file existed.
        /// </summary>
        private TypeDescriptor CreateBarrel(string fileName, List<string> exports)
        {
            // The ordinal sort keeps the content stable between runs whatever the order of the
            // results. An empty export list yields empty content.
            var content = string.Concat(exports.Order(StringComparer.Ordinal).Select(export => $"export * from '{export}';\n"));

            return new TypeDescriptor
            {
                Content = content,
                FilePath = fileName,
                WriteStatus = new ScanFlags { ShouldWrite = true, FileExists = fileStore.FileExists(fileName) },
            };
        }

        private string NormalizeOutPutFolderPrefix(string outputFolderPrefix)
        {
            return Path.Combine(generationParameters.OutputDirectory.FullName, outputFolderPrefix);
        }
    }
}
