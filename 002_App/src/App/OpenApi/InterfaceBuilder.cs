/*
 * Copies interface types onto a TypeMetadata. Each marker passed to AddInterfaces is cast to
 * BindingContext, and the class type of its type node is appended to Interfaces in argument order.
 * Any other marker implementation fails the cast.
 */
using App.Contracts;
using App.Reflection.Bindings;
using App.Reflection.Proxies;
using ITypeMarker = App.OpenApi.EmittedMethod;

namespace App.OpenApi
{
    internal class InterfaceBuilder : IInterfaceRegistrar
    {
        private readonly TypeMetadata typeMetadata;

        public InterfaceBuilder(TypeMetadata typeMetadata)
        {
            this.typeMetadata = typeMetadata;
        }

        public IInterfaceRegistrar AddInterfaces(params ITypeMarker[] interfaces)
        {
            foreach (ITypeMarker marker in interfaces)
            {
                AddInterface(marker);
            }

            return this;
        }

        private void AddInterface(ITypeMarker marker)
        {
            typeMetadata.Interfaces.Add(((BindingContext)marker).GetTypeNode().ClassType);
        }
    }
}
