/*
 * Declares one yes-or-no test, IsCircular, on a single PathEntry.
 */
#nullable enable
namespace Abstractions;

internal interface IRequiredChecker
{
    bool IsCircular(global::App.Documents.PathEntry entry);
}
