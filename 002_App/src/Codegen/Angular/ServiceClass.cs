/*
 * Holds a service class name, which the constructor requires to be non-null.
 */
#pragma warning disable CS1591
using System;
using Codegen.Core;

namespace Codegen.Angular;

internal class ServiceClass : INamed
{
    private readonly string _name;

    public string GetName()
    {
        return _name;
    }

    public ServiceClass(string name)
    {
        _name = name ?? throw new ArgumentNullException(nameof(name));
    }
}
#pragma warning restore CS1591
