/*
 * Values 0 to 7 name response outcomes; values 8 to 15 name HTTP methods in upper case.
 */
namespace App.Documents;

internal enum ResponseKind
{
    Ok = 0,
    Created = 1,
    NoContent = 2,
    BadRequest = 3,
    Unauthorized = 4,
    Forbidden = 5,
    NotFound = 6,
    ServerError = 7,
    GET = 8,
    POST = 9,
    PUT = 10,
    DELETE = 11,
    PATCH = 12,
    HEAD = 13,
    OPTIONS = 14,
    TRACE = 15,
}
