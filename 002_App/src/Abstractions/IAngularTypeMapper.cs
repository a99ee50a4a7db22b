/*
 * Builds a TypeDescriptor from either a PathEntry or a NamedTypeInfo, through two overloads of
 * BuildDescriptor.
 */
#nullable enable
namespace Abstractions;

internal interface IAngularTypeMapper
{
    global::Abstractions.TypeDescriptor BuildDescriptor(global::App.Documents.PathEntry entry);
    global::Abstractions.TypeDescriptor BuildDescriptor(global::App.Documents.NamedTypeInfo info);
}
