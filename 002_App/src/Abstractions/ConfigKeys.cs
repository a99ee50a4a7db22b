/*
 * Holds shared string constants for a default name, a base-URL token and five output folder names,
 * so every user spells them alike.
 */
namespace Abstractions;

internal static class ConfigKeys
{
    public const string DefaultName = "Default";
    public const string BaseUrlToken = "API_BASE_URL";
    public const string UnionTypesFolder = "union-types";
    public const string AliasTypesFolder = "alias-types";
    public const string DictionaryTypesFolder = "dictionary-types";
    public const string ModelsFolder = "models";
    public const string ServicesFolder = "services";
}
