/*
 * Declares AppendTypeArguments for a PathEntry, taking the caller's string list and a
 * string-to-object context map.
 */
#nullable enable
namespace Abstractions;

internal interface IDocumentFormatter
{
    void AppendTypeArguments(global::App.Documents.PathEntry entry, global::System.Collections.Generic.List<string> arguments, global::System.Collections.Generic.Dictionary<string, object> context);
}
