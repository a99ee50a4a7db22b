/*
 * Carries a TypeMetadata node plus a string-keyed extension dictionary, and stands in for the many
 * emitted-node and definition interfaces it implements. Callers reach the node through
 * GetTypeNode, as GenericPropertyMapper does after casting a metadata bag.
 */
#nullable enable
#pragma warning disable
namespace App.Reflection.Bindings {
    internal class BindingContext : global::App.OpenApi.EmittedNode, global::App.Reflection.Proxies.IMetadataBag, global::App.OpenApi.EmittedClass, global::Builders.Properties.OptionalDefinition, global::Builders.Properties.SchemaDefinition, global::App.OpenApi.EmittedMethod, global::Builders.Properties.ResolvedDefinition, global::App.OpenApi.EmittedProperty {
        /// <summary>
        /// Set once in the constructor; only the reference is stored.
        /// </summary>
        readonly global::App.Contracts.TypeMetadata                           typeNode;
        #nullable disable
        #pragma warning restore
        /// <summary>
        /// Each instance starts with its own empty dictionary; assigning null through Extensions
        /// leaves the getter returning null.
        /// </summary>
        global::System.Collections.Generic.IDictionary<global::System.String, global::System.Object> metadata =
            new global::System.Collections.Generic.Dictionary<global::System.String, global::System.Object>();
        #pragma warning disable
        #nullable enable
        #pragma warning restore
        public             global::App.Contracts.TypeMetadata  GetTypeNode() => typeNode;
        public BindingContext(global::App.Contracts.TypeMetadata node) {
            typeNode = node;
        }
        /// <summary>
        /// Setting replaces the dictionary by reference instead of copying it, so later changes
        /// made by the caller are visible here.
        /// </summary>
        public global::System.Collections.Generic.IDictionary<global::System.String, global::System.Object> Extensions { get => metadata; set => metadata = value; }
    }
}
