namespace App.Documents;

/// <summary>
/// Unknown is zero, so a default-initialised SchemaKind reads as Unknown.
/// </summary>
internal enum SchemaKind
{
    Unknown = 0,
    Primitive = 1,
    Array = 2,
    Object = 3,
    Enum = 4,
    Union = 5,
    Alias = 6,
    Dictionary = 7,
    Reference = 8,
    Nullable = 9,
}
/// <summary>
/// Classifies a schema into exactly one SchemaKind value.
/// </summary>
internal interface ISchemaTypeMapper
{
    global::App.Documents.SchemaKind DetermineKind(global::Microsoft.OpenApi.Models.OpenApiSchema schema);
}
