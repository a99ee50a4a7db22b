/*
 * Lists three output languages, TypeScript, JavaScript and Json, numbered 0 to 2.
 */
namespace Abstractions;

internal enum LanguageKind
{
    TypeScript = 0,
    JavaScript = 1,
    Json = 2,
}
