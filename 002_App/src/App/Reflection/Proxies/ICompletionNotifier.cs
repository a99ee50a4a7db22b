namespace App.Reflection.Proxies;

interface ICompletionNotifier
{
    void Initialize();

    void Flush();

    /// <summary>
    /// Returns long so sizes beyond the int range stay representable.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    long Size();
}
