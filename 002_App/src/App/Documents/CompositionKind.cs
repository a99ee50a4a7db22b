/*
 * Puts Path, Query and Header, then OneOf, AnyOf and AllOf, in one enum.
 */
namespace App.Documents;

internal enum CompositionKind
{
    Path = 0,
    Query = 1,
    Header = 2,
    OneOf = 3,
    AnyOf = 4,
    AllOf = 5,
}
