#pragma warning disable CS1591
using System;
using System.Collections.Generic;
using App.Reflection.Proxies;

namespace Codegen.Core;

/// <summary>
/// One parameter of an operation. Despite the prefix this is a class: OperationModelBuilder
/// fills the properties, and the getter methods read them back.
/// </summary>
internal class IParameter
{
    private string? variableName;
    private string? typeKey;

    /// <summary>
    /// The client name: the disambiguated variable name when one was given, else the wire name.
    /// </summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// The name as the document writes it, used on the wire.
    /// </summary>
    public string OriginalName { get; set; } = string.Empty;

    public Abstractions.ParamKind Location { get; set; }
    public bool Required { get; set; }
    public string Description { get; set; } = string.Empty;

    /// <summary>
    /// Copied from the parameter details, where this flag marks an array whose resolved type is
    /// the item type.
    /// </summary>
    public bool IsNullable { get; set; }

    /// <summary>
    /// Copied from the parameter details, where this flag holds the schema's nullable.
    /// </summary>
    public bool IsDeprecated { get; set; }

    /// <summary>
    /// TypeScript type text; empty when the type is given as a structure or CLR type.
    /// </summary>
    public string Type { get; set; } = string.Empty;

    public IMetadataBag? TypeStructure { get; set; }
    public Type? ClrType { get; set; }

    /// <summary>
    /// True for declared (reference) types, false for CLR, primitive, enum, literal and array
    /// types.
    /// </summary>
    public bool IsDeclaredType { get; set; }

    public List<UnionMember>? Union { get; set; }

    public string TypeName
    {
        get => Type;
        set => Type = value;
    }

    /// <summary>
    /// The identifier of the parameter in generated code; the client name until one is set.
    /// </summary>
    public string VariableName
    {
        get => string.IsNullOrEmpty(variableName) ? Name : variableName;
        set => variableName = value;
    }

    public string PropertyName => VariableName;

    public string OptionsPropertyName => VariableName;

    public bool IsRequired() => Required;

    public Abstractions.ParamKind GetLocation() => Location;

    public Abstractions.ParamKind GetFormat() => Location;

    public void SetFormat(Abstractions.ParamKind value) => Location = value;

    public string GetDescription() => Description;

    public string? GetOriginalName() => string.IsNullOrEmpty(OriginalName) ? null : OriginalName;

    /// <summary>
    /// Null rather than empty when no type name applies.
    /// </summary>
    public string? GetTypeName() => string.IsNullOrEmpty(Type) ? null : Type;

    /// <summary>
    /// The placeholder under which the parameter's type is registered, e.g. "$paramuserIdType".
    /// </summary>
    public string? GetTypeKey() => typeKey;

    public void SetTypeName(string? value) => typeKey = value;

    public IMetadataBag? GetSchema() => TypeStructure;

    public void SetSchema(IMetadataBag? value) => TypeStructure = value;

    public IMetadataBag? GetModelType() => TypeStructure;

    public IMetadataBag? GetSchemaReference() => TypeStructure;

    public Type? GetClrType() => ClrType;

    public Type? GetSystemType() => ClrType;

    public Type? GetSchemaType() => ClrType;

    public bool IsArray() => IsNullable;

    public bool IsComplexType() => IsDeclaredType;

    public bool IsPrimitive() => !IsDeclaredType;
}
#pragma warning restore CS1591
