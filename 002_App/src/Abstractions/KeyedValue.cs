namespace Abstractions;

/// <summary>
/// An immutable key and value pair.
/// </summary>
internal class KeyedValue<TKey, TValue>
{
    public KeyedValue(TKey key, TValue value)
    {
        Key = key;
        Value = value;
    }

    public TKey Key { get; }

    public TValue Value { get; }
}
