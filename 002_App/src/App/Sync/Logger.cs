/*
 * Prefixes messages with INFO: or WARNING: and hands them to the options' Logger callback, doing
 * nothing when that callback is null.
 */
using App.Contracts;

namespace App.Sync
{
    internal class Logger : IOutputWriter
    {
        private readonly IEngineOptions _options;

        public Logger(IEngineOptions options)
        {
            _options = options;
        }

        public void LogInfo(string message, bool verbose = false)
        {
            // Verbose messages pass only when Verbose is set in the options; non-verbose ones
            // always pass.
            if (!verbose || _options.Verbose)
            {
                _options.Logger?.Invoke("INFO: " + message);
            }
        }

        public void LogWarning(string message, bool verbose = false)
        {
            if (!verbose || _options.Verbose)
            {
                _options.Logger?.Invoke("WARNING: " + message);
            }
        }
    }
}
