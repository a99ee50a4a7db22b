/*
 * Declares a chainable writer: every method returns ISourceWriter, so calls compose.
 */
namespace App.Reflection.Proxies;

interface ISourceWriter : IFluentTypes<ISourceWriter>
{
    ISourceWriter WithName(string name);

    ISourceWriter Include(
        string name,
        System.Collections.Generic.IEnumerable<System.Type> types
    );

    /// <summary>
    /// Same named grouping, but over metadata bags instead of types.
    /// </summary>
    ISourceWriter Include(
        string name,
        System.Collections.Generic.IEnumerable<IMetadataBag> items
    );
}
