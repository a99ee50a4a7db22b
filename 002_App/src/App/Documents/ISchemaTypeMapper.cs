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
    External = 10,
    Null = 11,
    // The names below are other names for the kinds above; the rules, the dispatcher, the
    // handlers and the hydrator must all see one value per kind.
    Literal = Alias,
    AliasType = Alias,
    ConstrainedPrimitive = Alias,
    ObjectType = Object,
    Model = Object,
    Interface = Object,
    Composite = Object,
    UnionType = Union,
    Composition = Union,
    StringEnum = Enum,
    Map = Dictionary,
    Iterable = Dictionary,
    NameEnumType = Dictionary,
    LightweightReference = Reference,
    TypeReference = Reference,
    Intersection = Reference,
    Any = External,
    FreeForm = External,
    FreeFormObjectType = External,
    InlineObject = External,
    Generic = External,
}
/// <summary>
/// Classifies a schema into exactly one SchemaKind value.
/// </summary>
internal interface ISchemaTypeMapper
{
    global::App.Documents.SchemaKind DetermineKind(global::Microsoft.OpenApi.Models.OpenApiSchema schema);
}
