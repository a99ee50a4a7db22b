/*
 * Maps names to PathEntry values, optionally with their OpenApiSchema, and supports lookups both
 * by name and by schema object.
 */
namespace App.Documents;

internal interface ISchemaRegistry
{
    void Register(string name, global::App.Documents.PathEntry entry);
    void Register(string name, global::App.Documents.PathEntry entry, global::Microsoft.OpenApi.Models.OpenApiSchema schema);
    /// <summary>
    /// Find has a name overload and a schema overload, and All returns the whole map as a
    /// Dictionary.
    /// </summary>
    global::App.Documents.PathEntry Find(string name);
    global::App.Documents.PathEntry Find(global::Microsoft.OpenApi.Models.OpenApiSchema schema);
    global::System.Collections.Generic.Dictionary<string, global::App.Documents.PathEntry> All();
    string Resolve(string name);
    global::System.Collections.Generic.Dictionary<string, object> ToDictionary();
    global::Microsoft.OpenApi.Models.OpenApiSchema Lookup(string name);
}
