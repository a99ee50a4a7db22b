using App.Documents;

namespace App.Documents;

/// <summary>
/// Self-typed base interfaces make inherited fluent calls return IEnumSchema, keeping chains
/// unbroken.
/// </summary>
interface IEnumSchema : App.Reflection.Proxies.IDefaultsBuilder<IEnumSchema>, App.Reflection.Proxies.IAccessorBuilder<IEnumSchema>
{
    /// <summary>
    /// Members are written with the string values given through MapValue instead of numbers.
    /// </summary>
    IEnumSchema UseExplicitValues();

    IEnumSchema MapValue(string name, string value);
}

interface IMappingBuilder : App.Reflection.Proxies.IDefaultsBuilder<IMappingBuilder>
{
    IMappingBuilder Normalize();
}
