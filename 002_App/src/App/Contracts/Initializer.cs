#nullable enable
using Abstractions;
using Codegen.Angular;

namespace App.Contracts
{
    /// <summary>
    /// Registers the generator's services in the container; this class adds only the file writer
    /// binding itself.
    /// </summary>
    internal static class Initializer
    {
        public static void Initialize(ServiceContainer container)
        {
            ProjectCompiler.RegisterCommonServices(container);
            container.Register<IFileWriter, ModelGenerator>();
        }
    }
}
