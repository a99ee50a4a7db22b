/*
 * Holds TypeScript type and keyword spellings as constants, so generated code uses one spelling
 * for each.
 */
namespace Abstractions;

internal static class TypeScriptKeywords
{
    public const string Array = "Array";
    public const string Record = "Record";
    /// <summary>
    /// The primitive keywords are lower case, while generic and class names such as Array, Record,
    /// Promise and Date keep their capital letter, matching TypeScript's own spelling.
    /// </summary>
    public const string Object = "object";
    public const string Unknown = "unknown";
    public const string Any = "any";
    public const string Void = "void";
    public const string Never = "never";
    public const string String = "string";
    public const string Number = "number";
    public const string Boolean = "boolean";
    public const string Null = "null";
    public const string Undefined = "undefined";
    public const string BigInt = "bigint";
    public const string Symbol = "symbol";
    public const string Promise = "Promise";
    public const string Observable = "Observable";
    public const string HttpClient = "HttpClient";
    public const string HttpParams = "HttpParams";
    public const string HttpHeaders = "HttpHeaders";
    public const string HttpResponse = "HttpResponse";
    public const string Date = "Date";
}
