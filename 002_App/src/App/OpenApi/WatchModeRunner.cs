/*
 * Loads the source file's bytes as an assembly into the options, retrying on a fixed delay, then
 * registers a file watcher and an exit handler and reruns the generation executor whenever a
 * change is flagged. The watcher and exit callbacks share state with the loop only through two
 * captured local flags. Both loops sleep the same delay between passes, so that delay sets how
 * quickly a change or a readable file is noticed.
 */
using System;
using System.Threading;
using App.Contracts;
using App.Reflection.Proxies;

namespace App.OpenApi
{
    /// <summary>
    /// Waits until the file at SourceFilePath can be loaded, runs generation once, then runs it again
    /// after each change until the process exits.
    /// </summary>
    internal class WatchModeRunner : ISequenceCounter
    {
        private readonly IEventSource _applicationLifecycle;
        private readonly IOutputWriter _notifier;
        private readonly IFileStore _fileSystem;
        private readonly INotifier _fileWatcher;
        private readonly IEngineOptions _options;
        private readonly IStartable _generationExecutor;
        private readonly IAssemblyLoader _assemblyLoader;

        public WatchModeRunner(IEventSource applicationLifecycle,
                  IOutputWriter notifier,
                  IFileStore fileSystem,
                  INotifier fileWatcher,
                  IEngineOptions options,
                  IStartable generationExecutor,
                  IAssemblyLoader assemblyLoader)
        {
            _applicationLifecycle = applicationLifecycle;
            _notifier = notifier;
            _fileSystem = fileSystem;
            _fileWatcher = fileWatcher;
            _options = options;
            _generationExecutor = generationExecutor;
            _assemblyLoader = assemblyLoader;
        }

        /// <summary>
        /// Blocks the calling thread and returns only after the exit handler clears isWatching.
        /// </summary>
        public void Run(int millisecondsDelay)
        {
            _notifier.LogInfo("Watch mode enabled.", false);

            bool assemblyLoaded = false;
            // Built once so each retry logs the same text; with a delay of 500 the message ends
            // "Retry in 500 ms."
            string loadErrorMessage = $"Could not load file. Retry in {millisecondsDelay} ms.";
            string notFoundMessage = $"File not found. Retry in {millisecondsDelay} ms.";

            while (!assemblyLoaded)
            {
                try
                {
                    if (_fileSystem.FileExists(_options.SourceFilePath))
                    {
                        byte[] data = _fileSystem.ReadBytes(_options.SourceFilePath);
                        // The loaded assembly is appended, so it joins any assemblies already in
                        // the options rather than replacing them.
                        _options.Assemblies.Add(_assemblyLoader.LoadAssembly(data));

                        assemblyLoaded = true;
                    }
                    else
                    {
                        _notifier.LogWarning(notFoundMessage, false);
                        Thread.Sleep(millisecondsDelay);
                    }
                }
                catch (Exception)
                {
                    // Any read or load failure is logged and retried after the delay; this loop
                    // has no retry limit.
                    _notifier.LogInfo(loadErrorMessage, false);
                    Thread.Sleep(millisecondsDelay);
                }
            }

            bool isWatching = true;
            bool changePending = false;

            // The lambdas capture the local flags, so handlers raised later update the same
            // variables the loop below reads.
            EventHandler onChangeDetected = (sender, e) => changePending = true;
            EventHandler onWatchStopped = (sender, e) => isWatching = false;

            // Watching begins only after a successful load, and the initial Run below covers the
            // state loaded so far.
            _fileWatcher.Watch(_options.SourceFilePath);
            _fileWatcher.AddChanged(onChangeDetected);
            _applicationLifecycle.AddExitHandler(onWatchStopped);

            // One generation runs unconditionally before any change has been seen.
            _generationExecutor.Run();

            while (isWatching)
            {
                if (changePending)
                {
                    try
                    {
                        if (_fileSystem.FileExists(_options.SourceFilePath))
                        {
                            // The flag is cleared before the run, so a change during the run sets
                            // it again; a missing file or an exception leaves it set, so the next
                            // pass tries again.
                            changePending = false;
                            _generationExecutor.Run();
                        }
                        else
                        {
                            _notifier.LogWarning(notFoundMessage, false);
                        }
                    }
                    catch (Exception)
                    {
                        // Set again here because, if the failure came from Run, the flag had
                        // already been cleared above.
                        changePending = true;
                        _notifier.LogInfo(loadErrorMessage, false);
                    }
                }

                // Sleeps on every pass, handled change or not, so several changes within one delay
                // lead to a single run.
                Thread.Sleep(millisecondsDelay);
            }
        }
    }
}
