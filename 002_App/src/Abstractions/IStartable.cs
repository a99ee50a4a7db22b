/*
 * One of three IStartable interfaces in different namespaces; this one declares Initialize.
 */
namespace Abstractions;

internal interface IStartable
{
    void Initialize();
}
