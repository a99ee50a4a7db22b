using System.Diagnostics;
using App.Reflection.Proxies;

namespace App.Sync
{
    /// <summary>
    /// Measures run time; reading the elapsed time before Start gives 0 instead of throwing.
    /// </summary>
    internal class ElapsedTimer : ICompletionNotifier
    {
        Stopwatch stopwatch;

        public void Start()
        {
            stopwatch = new Stopwatch();
            stopwatch.Start();
        }

        public void UpdateSuccessStatus()
        {
            // Calling this before Start throws, since the stopwatch is created only in Start.
            stopwatch.Stop();
        }

        public long ElapsedMilliseconds => stopwatch?.ElapsedMilliseconds ?? 0;
    }
}
