/*
 * Both factories build a fresh ModelBuilder with new empty metadata and mapping lists and a null
 * third argument, so calls share no state. They differ only in returning the SchemaDefinition view
 * or the concrete ModelBuilder.
 */
#nullable enable
#pragma warning disable
namespace App.Reflection.Proxies {
    internal static class ContextFactory {
        #pragma warning restore
        public static global::App.Reflection.Proxies.SchemaDefinition CreateContext() => new global::App.OpenApi.ModelBuilder(new global::System.Collections.Generic.List<global::App.Contracts.TypeMetadata>(), new global::System.Collections.Generic.List<global::App.Contracts.TypeMapping>(), null);
        internal static global::App.OpenApi.ModelBuilder CreateDefaultContext() => new global::App.OpenApi.ModelBuilder(new global::System.Collections.Generic.List<global::App.Contracts.TypeMetadata>(), new global::System.Collections.Generic.List<global::App.Contracts.TypeMapping>(), null);
        #pragma warning disable
    }
}
