/*
 * ArrayTypeName and ArrayTypeNameOrAny return a string, while WriteItemType and
 * WriteFormattedItemType write into an ExpressionWriter; all four take a PathEntry and an int
 * depth.
 */
#nullable enable
namespace Abstractions;

internal interface IParameterBuilder
{
    string ArrayTypeName(global::App.Documents.PathEntry entry, int depth);
    string ArrayTypeNameOrAny(global::App.Documents.PathEntry entry, int depth);
    void WriteItemType(global::App.Reflection.Proxies.ExpressionWriter writer, global::App.Documents.PathEntry entry, int depth);
    void WriteFormattedItemType(global::App.Reflection.Proxies.ExpressionWriter writer, global::App.Documents.PathEntry entry, int depth);
}
