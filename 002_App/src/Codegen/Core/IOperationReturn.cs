#pragma warning disable CS1591
using System;
using System.Collections.Generic;
using App.Reflection.Proxies;

namespace Codegen.Core;

/// <summary>
/// The return type of an operation. One of the resolved forms is set: a template for nested
/// arrays and dictionaries, a declared type, a CLR type, a type name or the members of a union.
/// </summary>
internal class IOperationReturn
{
    /// <summary>
    /// Template of a nested array or dictionary type.
    /// </summary>
    public IServiceSource? ResolvedTypeTemplate { get; set; }

    public bool IsNullable { get; set; }
    public bool IsNeedAllowNulls { get; set; }

    /// <summary>
    /// Set from the response schema's description.
    /// </summary>
    public string TypeName { get; set; } = string.Empty;

    /// <summary>
    /// TypeScript type text, e.g. a registered union name or "A | B".
    /// </summary>
    public string? ResolvedTypeName { get; set; }

    public IMetadataBag? ResolvedTypeReference { get; set; }
    public Type? ResolvedClrType { get; set; }
    public List<UnionMember>? ResolvedUnionMembers { get; set; }

    /// <summary>
    /// The response schema holds date or date-time strings somewhere, arrays included.
    /// </summary>
    public bool HoldsDates { get; set; }

    public List<UnionMember>? UnionMembers => ResolvedUnionMembers;

    public List<UnionMember>? OriginalUnionTypes => ResolvedUnionMembers;

    public string? Type => ResolvedTypeName;

    public string? TypeScriptType => ResolvedTypeName;

    /// <summary>
    /// Null rather than empty when no type name applies.
    /// </summary>
    public string? GetTypeName() => string.IsNullOrEmpty(ResolvedTypeName) ? null : ResolvedTypeName;

    public IServiceSource? GetInlineType() => ResolvedTypeTemplate;

    public IMetadataBag? GetSchema() => ResolvedTypeReference;

    public Type? GetClrType() => ResolvedClrType;

    public IMetadataBag? GetSchemaObjectValue() => ResolvedTypeReference;

    public IServiceSource? GetSchemaStringArray() => ResolvedTypeTemplate;

    public Type? GetSchemaType() => ResolvedClrType;
}
#pragma warning restore CS1591
