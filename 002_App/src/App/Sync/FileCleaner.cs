/*
 * Deletes every file under a directory tree whose name is not in a keep list, then removes
 * subdirectories that are left with no files. Each deletion is logged, and a failure becomes a
 * warning instead of an exception. The paths actually deleted are returned. A missing root returns
 * an empty list and touches nothing, and the root directory itself is never removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Contracts;

namespace App.Sync
{
    internal class FileCleaner : IStringSequenceFilter
    {
        private readonly IFileStore _fileStore;

        private readonly IOutputWriter _outputWriter;

        public FileCleaner(IFileStore fileStore, IOutputWriter outputWriter)
        {
            _fileStore = fileStore;
            _outputWriter = outputWriter;
        }

        public IEnumerable<string> CleanDirectory(string directory, IEnumerable<string> keepFiles)
        {
            if (!_fileStore.DirectoryExists(directory))
            {
                return new List<string>();
            }

            return CleanDirectory(directory, keepFiles, new List<string>());
        }

        private IEnumerable<string> CleanDirectory(string directory, IEnumerable<string> keepFiles,
            ICollection<string> deletedFiles)
        {
            // Materialised once so the keep sequence is not re-enumerated for every file, and the
            // same list is handed to each recursive call.
            var keepList = keepFiles.ToList();
            // Snapshots the listing before deleting from the same directory.
            foreach (var file in _fileStore.ListFiles(directory).ToList())
            {
                var lowerName = file.ToLower();
                // Both sides are lower-cased and then compared ordinally. Keep entries must
                // therefore have the same form as the strings ListFiles returns, differing only in
                // case.
                if (keepList.Any(x => string.Equals(x.ToLower(), lowerName, StringComparison.Ordinal)))
                {
                    continue;
                }

                // On failure the file is not added to the result, and the loop carries on with the
                // next file.
                try
                {
                    _fileStore.DeleteFile(file);
                    deletedFiles.Add(file);
                    _outputWriter.LogInfo("Deleted file " + file, true);
                }
                catch
                {
                    _outputWriter.LogWarning("Could not delete file: " + file, true);
                }
            }

            foreach (var subDirectory in _fileStore.ListDirectories(directory))
            {
                // The recursion runs first so the subdirectory has been emptied before its file
                // count is checked.
                CleanDirectory(subDirectory, keepList, deletedFiles);
                try
                {
                    // Only files are counted here, so a directory counts as empty even if it still
                    // holds subdirectories.
                    if (_fileStore.ListFiles(subDirectory).Length == 0)
                    {
                        _fileStore.DeleteDirectory(subDirectory);
                        _outputWriter.LogInfo("Deleted directory " + subDirectory, true);
                    }
                }
                catch
                {
                    _outputWriter.LogWarning("Could not delete directory: " + subDirectory, true);
                }
            }

            // One collection is shared by the whole recursion, so the root call returns deletions
            // from every level.
            return deletedFiles;
        }
    }
}
