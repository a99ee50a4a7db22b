namespace App.Reflection.Proxies
{
    /// <summary>
    /// Sets where a generated file goes: a folder path below the current one, and the casing of
    /// its name.
    /// </summary>
    internal interface IPathSelector : IKindSelector<IPathSelector>
    {
    }
}
