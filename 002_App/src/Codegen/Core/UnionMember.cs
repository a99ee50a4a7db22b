#pragma warning disable CS1591
using System;
using App.Reflection.Proxies;

namespace Codegen.Core;

/// <summary>
/// One member of a union type: a template for nested arrays and dictionaries, a declared type
/// definition, a CLR type or a plain type name.
/// </summary>
internal class UnionMember
{
    public IServiceSource? TemplateType { get; set; }
    public IMetadataBag? Definition { get; set; }
    public Type? ClrType { get; set; }
    public string? TypeName { get; set; }

    public IServiceSource? GetInlineType() => TemplateType;

    public IMetadataBag? GetSchema() => Definition;

    public IMetadataBag? GetReference() => Definition;

    public IMetadataBag? GetModelType() => Definition;

    public Type? GetClrType() => ClrType;

    public Type? GetSystemType() => ClrType;

    public string? GetTypeName() => TypeName;

    public string? GetReferenceId() => TypeName;
}
#pragma warning restore CS1591
