/*
 * Lists transport kinds 0 to 2, then None, Unknown and four object shapes.
 */
namespace App.Documents;

internal enum ServiceKind
{
    Http = 0,
    Rest = 1,
    Grpc = 2,
    None = 3,
    Unknown = 4,
    Object = 5,
    Dictionary = 6,
    DocumentedObject = 7,
    PureObject = 8,
}
