using App.Documents;

namespace App.Documents;

/// <summary>
/// Self-typed base interfaces make inherited fluent calls return IEnumSchema, keeping chains
/// unbroken.
/// </summary>
interface IEnumSchema : App.Reflection.Proxies.IDefaultsBuilder<IEnumSchema>, App.Reflection.Proxies.IAccessorBuilder<IEnumSchema>
{
    IEnumSchema Build();

    IEnumSchema Bind(string name, string version);
}

interface IMappingBuilder : App.Reflection.Proxies.IDefaultsBuilder<IMappingBuilder>
{
    IMappingBuilder Normalize();
}
