/*
 * Declares two single-method contracts for turning reflected properties and types into name
 * strings.
 */
namespace App.Reflection.Proxies;

interface INameFormatter
{
    string FormatPropertyName(System.Type type, System.Reflection.PropertyInfo property);
}

interface ITypeNameBuilder
{
    string ToTypeScriptName(System.Type type);
}
