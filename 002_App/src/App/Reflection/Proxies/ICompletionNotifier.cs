namespace App.Reflection.Proxies;

interface ICompletionNotifier
{
    void Start();

    void UpdateSuccessStatus();

    /// <summary>
    /// Returns long so durations beyond the int range stay representable.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    long ElapsedMilliseconds { get; }
}
