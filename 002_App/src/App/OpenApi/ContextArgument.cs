/*
 * Pairs a type mapping, fixed at construction, with a declaration-set context that can be replaced
 * later. The constructor hands the configurator to the Context setter, so the configurator becomes
 * the initial context.
 */
#nullable enable
#pragma warning disable
namespace App.OpenApi {
    internal class ContextArgument : global::App.Reflection.Proxies.IResolverSource {
        readonly global::App.Contracts.TypeMapping binding;
        private  global::App.Documents.DeclarationSet context;
        public  global::App.Contracts.TypeMapping GetBinding() {
            #pragma warning restore
            return binding;
        }
        public ContextArgument(global::App.Contracts.TypeMapping mapping, MappingConfigurator configurator) {
            binding = mapping;
            Context = configurator;
        }
        #pragma warning disable
        public global::App.Documents.DeclarationSet Context {
            get {
                            #pragma warning restore
                            return context;
            }
            set {
                    context = value;
            }
        }
    }
}
