#pragma warning disable CS1591
using System;
using App.Reflection.Proxies;

namespace Codegen.Core;

/// <summary>
/// A type that a generated method imports under a local name: either a declared type or a CLR
/// type.
/// </summary>
internal class ExtraSetting
{
    private readonly IMetadataBag? sourceType;
    private readonly Type? clrType;

    public ExtraSetting(string localName, IMetadataBag? sourceType)
    {
        LocalName = localName;
        this.sourceType = sourceType;
    }

    public ExtraSetting(string localName, Type? clrType)
    {
        LocalName = localName;
        this.clrType = clrType;
    }

    public string LocalName { get; }

    public IMetadataBag? GetSourceType() => sourceType;

    public Type? GetClrType() => clrType;
}
#pragma warning restore CS1591
