/*
 * Declares GeneratorDefaults as an empty internal class with no members or behavior.
 */
namespace Codegen.Core
{
    internal class GeneratorDefaults
    {
    }
}
