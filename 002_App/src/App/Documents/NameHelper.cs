using Codegen.Angular;

namespace App.Documents;

/// <summary>
/// Turns schema references such as "#/components/schemas/pet_store" and raw schema names into
/// TypeScript type names ("PetStore"). The several names callers use all give the same name, so
/// a type is declared and referenced alike.
/// </summary>
internal static class NameHelper
{
    private static readonly SchemaNameHelper Names = new SchemaNameHelper();

    /// <summary>
    /// Takes the last path segment, PascalCases it on '_', '-', '.', spaces and inner capitals,
    /// and keeps only identifier characters; a leading digit gets an underscore. Null or empty
    /// input is returned unchanged.
    /// </summary>
    public static string ToTypeName(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return name;
        }

        return Names.ToIdentifier(Names.ToPascalCase(ExtractName(name)));
    }

    public static string ToTypeReference(string reference) => ToTypeName(reference);

    public static string SanitizeTypeName(string name) => ToTypeName(name);

    public static string GetTypeName(string name) => ToTypeName(name);

    public static string GetNameFromReference(string reference) => ToTypeName(reference);

    public static string SimplifyName(string name) => ToTypeName(name);

    public static string Normalize(string name) => ToTypeName(name);

    /// <summary>
    /// The last '/' segment as written, e.g. "#/components/responses/UserList" gives "UserList";
    /// a name without '/' is returned unchanged.
    /// </summary>
    public static string ExtractName(string reference)
    {
        if (string.IsNullOrEmpty(reference))
        {
            return reference;
        }

        return reference.Substring(reference.LastIndexOf('/') + 1);
    }
}
