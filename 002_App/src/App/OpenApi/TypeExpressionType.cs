/*
 * Wraps a type expression and its replacement entries in a ScriptTypeList, which is exposed
 * through Builder. Both constructors reject a null, empty or whitespace expression and build a
 * list of replacement entries. They then gather every non-null type those entries resolve to and
 * register those types on the list after creating it. The dictionary overload first turns each
 * value into an entry according to its runtime kind.
 */
#nullable enable
#pragma warning disable
using System.Linq;
namespace App.OpenApi {
    internal class TypeExpressionType : global::App.Reflection.Proxies.IServiceSource {
        readonly global::App.Sync.ScriptTypeList     typeList;
        public  TypeExpressionType(global::System.String typeExpression, global::System.Collections.Generic.List<global::App.Contracts.IReplacement> replacements) {
            #pragma warning restore
            // Whitespace-only text throws ArgumentNullException as well.
            if(string.IsNullOrWhiteSpace(typeExpression)) {
                throw new global::System.ArgumentNullException(nameof(typeExpression));
            }
            // A null list is treated as no replacements; otherwise the caller's list itself is
            // what gets passed to the ScriptTypeList.
            var entries = replacements ?? new global::System.Collections.Generic.List<global::App.Contracts.IReplacement>();
            var types = new global::System.Collections.Generic.List<global::System.Type>();
            foreach (var entry in entries) {
                if (entry.ResolvedType() is { }) {
                    types.Add(entry.ResolvedType());
                }
            }
            typeList = new global::App.Sync.ScriptTypeList(typeExpression,
                                        entries);
            // AddTypes runs only when at least one entry resolved to a type.
            if(types.Any()) {
                typeList.AddTypes(types);
            }
        }
        public TypeExpressionType(global::System.String typeExpression, global::System.Collections.Generic.Dictionary<global::System.String, global::System.Object> replacements) {
            if(string.IsNullOrWhiteSpace(typeExpression)) {
                throw new global::System.ArgumentNullException(nameof(typeExpression));
            }
            var entries = new global::System.Collections.Generic.List<global::App.Contracts.IReplacement>();
            if(replacements != null) {
                foreach (var pair in replacements) {
                    // Cases are tried in order, so a value that is an IServiceSource is wrapped as
                    // a source even if it is also something else. Null values and values of any
                    // other kind match no case and are dropped without error.
                    switch(pair.Value) {
                        case global::App.Reflection.Proxies.IServiceSource source: {
                                entries.Add(new global::App.Contracts.IReplacement(pair.Key, source));
                                break;
                            }
                        case global::System.Type type : {
                                entries.Add(new global::App.Contracts.IReplacement(pair.Key, type));
                                break;
                            }
                        case global::System.String template: {
                                // String values become template entries rather than plain
                                // replacements.
                                entries.Add(new global::App.Sync.TemplateConfig(pair.Key, template));
                                break;
                            }
                    }
                }
            }
            var types = new global::System.Collections.Generic.List<global::System.Type>();
            foreach (var entry in entries) {
                if (entry.ResolvedType() is { }) {
                    types.Add(entry.ResolvedType());
                }
            }
            typeList = new global::App.Sync.ScriptTypeList(typeExpression,
                                        entries);
            if(types.Any()) {
                typeList.AddTypes(types);
            }
        }
        #pragma warning disable
        public global::App.Sync.ScriptTypeList  Builder { get {
                            #pragma warning restore
                            return typeList;
        } }
    }
}
