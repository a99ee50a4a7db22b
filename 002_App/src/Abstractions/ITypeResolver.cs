/*
 * Analyzes one PathEntry against a ComponentsModel and returns an AnalysisResult.
 */
#nullable enable
namespace Abstractions;

internal interface ITypeResolver
{
    global::Abstractions.AnalysisResult Analyze(global::App.Documents.PathEntry entry, global::Abstractions.ComponentsModel components);
}
