using System;
using App.Reflection.Proxies;

namespace Abstractions;

/// <summary>
/// Describes how a schema maps to a TypeScript type.
/// </summary>
internal class TypeDescriptor
{
    /// <summary>
    /// Kind selects which of the other members the resolver reads. For example, Reference uses
    /// Descriptor and Array uses ElementType.
    /// </summary>
    public ContentKind Kind { get; set; }

    public IMetadataBag? Descriptor { get; set; }

    public Type? ClrType { get; set; }

    public string? Name { get; set; }

    public bool IsArray { get; set; }

    public bool IsRecord { get; set; }

    public bool IsOptional { get; set; }

    public TypeDescriptor? ElementType { get; set; }

    public TypeDescriptor? ValueType { get; set; }
}
