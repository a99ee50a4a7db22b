/*
 * EmitTypeAlias returns a bool; EmitHelperTypes writes helpers for an ExtractionBatch into a
 * DeclarationSet and returns nothing.
 */
#nullable enable
namespace Abstractions;

internal interface IResponseWriter
{
    bool EmitTypeAlias(global::App.Reflection.Proxies.DeclarationWriter writer, global::Abstractions.TypeNode node);
    void EmitHelperTypes(global::App.Documents.DeclarationSet declarations, global::Abstractions.ExtractionBatch batch);
}
