/*
 * The App.Documents IStartable; its single method is Hydrate, not Initialize.
 */
namespace App.Documents;

internal interface IStartable
{
    void Hydrate();
}
