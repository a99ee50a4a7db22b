/*
 * Rebinds a type's generic arguments for one closed use of it. The target metadata's generic
 * argument lists are cleared and refilled from the binding bags in order. Each source property
 * whose type is exactly one of the source's generic parameters gets a derived property carrying
 * the concrete argument type. A first pass indexes those properties by parameter position and
 * takes any matching extra property out of the target. The second pass re-adds that property as a
 * flagged extra property, or else records a replacement pair for the original.
 */
#nullable enable
#pragma warning disable
using System.Linq;
namespace App.Documents {
    internal class GenericPropertyMapper {
        public static void MapGenericProperties(global::System.Collections.Generic.IEnumerable<global::App.Reflection.Proxies.IMetadataBag> arguments, global::App.Contracts.TypeMetadata source, global::App.Contracts.TypeMetadata target) {
            var properties = source.ProxyType().GetProperties();
            var genericArguments = source.ProxyType().GetGenericArguments();
            // Clearing first means a second call rebuilds these lists instead of appending to
            // them.
            target.GenericArguments().Clear();
            target.GenericTypeArguments().Clear();
            target.GenericConstraints().Clear();
            global::System.Collections.Generic.Dictionary<global::System.Int32, global::System.Tuple<global::System.Reflection.PropertyInfo, global::System.Boolean>> genericProperties = new global::System.Collections.Generic.Dictionary<global::System.Int32, global::System.Tuple<global::System.Reflection.PropertyInfo, global::System.Boolean>>();
            foreach (var property in properties) {
                // Only an exact match counts: with Box<T>, a property of type T gets index 0,
                // while one of type List<T> gets -1 and is left alone.
                var index = global::System.Array.IndexOf(genericArguments, property.PropertyType);
                if(index > -1) {
                    var existing = target.ExtraProperties.Find(extra => extra.Info == property);
                    var isReplacement = true;

                    if(existing != null) {
                        isReplacement = false;
                        target.ExtraProperties.Remove(existing);
                    }
                    // Two properties of the same parameter type yield the same index, and Add then
                    // throws ArgumentException.
                    genericProperties.Add(index, new global::System.Tuple<global::System.Reflection.PropertyInfo, global::System.Boolean>(property, isReplacement));
                }
            }
            var bags = arguments.ToArray();
            for (int position = 0; position < bags.Count(); position++) {
                // Bag i supplies argument i, and a bag that is not a BindingContext fails this
                // cast with InvalidCastException.
                var argumentType = ((global::App.Reflection.Bindings.BindingContext)bags[position]).GetTypeNode().ProxyType();
                target.GenericArguments().Add(argumentType);
                target.GenericTypeArguments().Add(argumentType);
                if(genericProperties.ContainsKey(position)) {
                    var (prop, replace) = genericProperties[position];
                    var name = prop.Name;

                    if(replace) {
                        var pair = new global::App.Contracts.AccessorPair();
                        pair.PrimaryInfo = prop;
                        pair.SecondaryInfo = new global::App.Contracts.DerivedProperty(target.ProxyType(), argumentType, name);
                        target.PropertyReplacements.Add(pair);
                    } else {
                        var flagged = new global::App.Contracts.FlaggedProperty();
                        flagged.Info = new global::App.Contracts.DerivedProperty(target.ProxyType(), argumentType, name);
                        target.ExtraProperties.Add(flagged);
                    }
                }
            }
        }
    }
}
