/*
 * Presents an existing CLR type through System.Type while letting a TypeMetadata Node reshape it.
 * Name, namespace, declaring and base type, generic flags and generic arguments come from the node
 * when it supplies them and from Inner otherwise. Most other reflection queries are forwarded to
 * Inner, while several, such as IsDefined, GetMembers, GetMethod, event lookups and IsPrimitive,
 * throw NotSupportedException. GetProperties is the main rewrite: it merges Inner's own properties
 * with the node's exclusions, replacements, renames and added properties, then drops what base
 * types or inherited interfaces already declare. ResolveType builds further wrappers for generic
 * property types, so nested arguments are resolved too.
 */
#nullable enable
#pragma warning disable
using System.Linq;
namespace App.Reflection.Proxies {
    internal class WrappedType : global::System.Type, global::System.ICloneable {
        /// <summary>
        /// Every forwarded member and the hash code read from this type.
        /// </summary>
        internal readonly global::System.Type     Inner;
        /// <summary>
        /// Public and mutable. Each wrapper starts with its own metadata holding an empty
        /// known-type list, so overrides stay empty until the node is filled or swapped.
        /// </summary>
        public   global::App.Contracts.TypeMetadata            Node = new global::App.Contracts.TypeMetadata(new global::System.Collections.Generic.List<global::App.Contracts.TypeMetadata>(), null);
        private  static readonly global::System.String          Separator;
        /// <summary>
        /// Namespaces are assembled as paths with the platform directory separator, '/' on
        /// Unix-like systems and '\' on Windows, and converted back to dots at the end.
        /// </summary>
        static WrappedType() {
            global :: System.Char separatorChar = global :: System.IO.Path.DirectorySeparatorChar;
            Separator =  separatorChar.ToString();
        }
        public  WrappedType(global::System.Type inner) {
            Inner = inner;
        }
        public override global::System.Object[] GetCustomAttributes(global::System.Boolean inherit) {
            return Inner.GetCustomAttributes(inherit);
        }
        public override global::System.Object[] GetCustomAttributes(global::System.Type attributeType, global::System.Boolean inherit) {
            return Inner.GetCustomAttributes(attributeType, inherit);
        }
        public override global::System.Boolean IsDefined(global::System.Type attributeType, global::System.Boolean inherit) {
            // Attribute presence has to be tested with GetCustomAttributes, which forwards to
            // Inner, because IsDefined throws.
            throw new global::System.NotSupportedException();
        }
        public override global::System.Boolean IsSubclassOf(global::System.Type type) {
            return Inner.IsSubclassOf(type);
        }
        public override global::System.Boolean IsEnum => Inner.IsEnum;
        /// <summary>
        /// These overrides return null when the node sets nothing, and ?? then falls back to Inner.
        /// </summary>
        public override global::System.Type DeclaringType => Node.DeclaringTypeOverride() ?? Inner.DeclaringType;
        public override global::System.Boolean IsGenericType => Node.IsGenericTypeOverride() ?? Inner.IsGenericType;
        public override global::System.Boolean IsGenericParameter => Node.IsGenericParameterOverride() ?? Inner.IsGenericParameter;
        public override global::System.Boolean IsGenericTypeDefinition => Node.IsGenericTypeDefinitionOverride() ?? Inner.IsGenericTypeDefinition;
        public override global::System.Reflection.Module Module => Inner.Module;
        public override global::System.String Namespace {
            get {
                // There are three modes. A relative namespace joins the node's root and relative
                // part and collapses doubled separators. A fixed namespace is the root alone, or
                // empty. Otherwise Inner's namespace is re-rooted under the node's root. Only a
                // true answer selects a branch.
                if (Node.UsesRelativeNamespace() == true) {
                    return NormalizeSeparators(PathExtensions.CombinePaths(Node.NamespaceRoot(), Node.RelativeNamespace())?.Replace(Separator + Separator, Separator));
                }
                else if(Node.HasFixedNamespace() == true)
                {
                    return Node.NamespaceRoot() ?? string.Empty;
                }
                // For example, Inner namespace My.Models becomes My/Models on a '/' platform and
                // is combined with the root, and every separator in the result turns back into a
                // dot. A type with no namespace passes null to CombinePaths.
                var namespacePath = Inner.Namespace?.Replace(".", Separator);
                return PathExtensions.CombinePaths(Node.NamespaceRoot(), namespacePath).Replace(Separator, ".");
            }
        }
        public override global::System.String Name => Node.NameOverride() ?? Inner.Name;
        /// <summary>
        /// Only the interface, abstract and sealed bits are reported. ClassSemanticsMask has the
        /// same value as Interface, so IsInterface is true for wrapped interfaces. Visibility and
        /// other bits are dropped, so, for instance, IsPublic is false and a sealed non-abstract
        /// class reports IsSealed as false.
        /// </summary>
        protected override global::System.Reflection.TypeAttributes GetAttributeFlagsImpl() {
            if (Inner.IsInterface) {
                return global::System.Reflection.TypeAttributes.ClassSemanticsMask;
            }
            if (Inner.IsAbstract) {
                if (Inner.IsSealed) {
                    return global::System.Reflection.TypeAttributes.Abstract | global::System.Reflection.TypeAttributes.Sealed;
                }
                else {
                    return global::System.Reflection.TypeAttributes.Abstract;
                }
            }
            else {
                return global::System.Reflection.TypeAttributes.AnsiClass;
            }
        }
        public override global::System.Boolean IsAssignableFrom(global::System.Type type) {
            return Inner.IsAssignableFrom(type);
        }
        protected override global::System.Reflection.ConstructorInfo GetConstructorImpl(global::System.Reflection.BindingFlags bindingAttr, global::System.Reflection.Binder binder, global::System.Reflection.CallingConventions callConvention, global::System.Type[] types, global::System.Reflection.ParameterModifier[] modifiers) {
            // The calling convention argument is not passed on.
            return Inner.GetConstructor(bindingAttr, binder, types, modifiers);
        }
        public override global::System.Reflection.ConstructorInfo[] GetConstructors(global::System.Reflection.BindingFlags bindingAttr) {
            return Inner.GetConstructors(bindingAttr);
        }
        public override global::System.Type GetElementType() {
            return Inner.GetElementType();
        }
        public override global::System.Reflection.EventInfo GetEvent(global::System.String name, global::System.Reflection.BindingFlags bindingAttr) {
            throw new global::System.NotSupportedException();
        }
        public override global::System.Reflection.EventInfo[] GetEvents(global::System.Reflection.BindingFlags bindingAttr) {
            throw new global::System.NotSupportedException();
        }
        public override global::System.Reflection.FieldInfo GetField(global::System.String name, global::System.Reflection.BindingFlags bindingAttr) {
            return Inner.GetField(name, bindingAttr);
        }
        public override global::System.Reflection.FieldInfo[] GetFields(global::System.Reflection.BindingFlags bindingAttr) {
            return Inner.GetFields(bindingAttr);
        }
        public override global::System.Reflection.MemberInfo[] GetMembers(global::System.Reflection.BindingFlags bindingAttr) {
            throw new global::System.NotSupportedException();
        }
        protected override global::System.Reflection.MethodInfo GetMethodImpl(global::System.String name, global::System.Reflection.BindingFlags bindingAttr, global::System.Reflection.Binder binder, global::System.Reflection.CallingConventions callConvention, global::System.Type[] types, global::System.Reflection.ParameterModifier[] modifiers) {
            throw new global::System.NotSupportedException();
        }
        public override global::System.Reflection.MethodInfo[] GetMethods(global::System.Reflection.BindingFlags bindingAttr) {
            return Inner.GetMethods(bindingAttr);
        }
        /// <summary>
        /// Starts from properties declared directly on Inner. Each is skipped if the node excludes
        /// its name, taken from a replacement pair if one names it, or turned into a renamed
        /// derived property carrying its label if a rename names it. Otherwise it is rebuilt as a
        /// derived property on this wrapper with its type resolved. Single throws when two
        /// replacements or two renames share a name.
        /// </summary>
        public override global::System.Reflection.PropertyInfo[] GetProperties(global::System.Reflection.BindingFlags bindingAttr) {
            var properties  = new global::System.Collections.Generic.List<global::System.Reflection.PropertyInfo>();
            foreach (var property in Inner.GetProperties(bindingAttr).Where(IsDeclaredHere)) {
                if (Node.ExcludedProperties().Any(excluded => excluded.Name.Equals(property.Name))) {
                    continue;
                }
                if (Node.PropertyReplacements.Any(pair => pair.PrimaryInfo.Name.Equals(property.Name))) {
                    var replacement = Node.PropertyReplacements.Single(pair => pair.PrimaryInfo.Name.Equals(property.Name));
                    properties.Add(replacement.SecondaryInfo);
                }
                else if (Node.RenamedProperties.Any(renamed => renamed.Info.Name.Equals(property.Name))) {
                    var renamedProperty = Node.RenamedProperties.Single(renamed => renamed.Info.Name.Equals(property.Name));
                    var renamedType = this.ResolveType(Node.KnownTypes(), renamedProperty.Info.PropertyType);
                    properties.Add(new global::App.Contracts.DerivedProperty(this, renamedType, renamedProperty.Label));
                }
                else {
                    var propertyType = this.ResolveType(Node.KnownTypes(), property.PropertyType);
                    properties.Add(new global::App.Contracts.DerivedProperty(this, propertyType, property.Name));
                }
            }
            // Extra, bound and mapped properties are appended as they are, without checking for
            // names already present.
            properties.AddRange(Node.ExtraProperties.Select(extra => extra.Info));
            properties.AddRange(Node.BoundProperties.Select(bound => bound.Info));
            properties.AddRange(Node.MappedProperties.Select(mapped => mapped.Info));
            // IsClass and IsInterface come from GetAttributeFlagsImpl, so they follow Inner.
            if (IsClass) {
                // Interface properties fill in only names not yet present, so declared, replaced
                // and added properties take precedence; the node's extra interfaces are included.
                foreach (var interfaceType in this.GetInterfaces().Concat(Node.ExtraInterfaces())) {
                    foreach (var  interfaceProperty in interfaceType.GetProperties().Where(candidate => properties.All(existing => existing.Name != candidate.Name))) {
                        var interfacePropertyType = this.ResolveType(Node.KnownTypes(), interfaceProperty.PropertyType);
                        properties.Add(new global::App.Contracts.DerivedProperty(this, interfacePropertyType, interfaceProperty.Name));
                    }
                }
                // Each base property removes at most one entry with the same name and type,
                // leaving what this level declares. If the base is itself a wrapper, its reshaped
                // properties are what gets compared.
                if (BaseType != null) {
                    foreach (var baseProperty in BaseType.GetProperties()) {
                        // Both sides are statically Type, so the WrappedType operators below are
                        // not used for this comparison.
                        int index = properties.FindIndex(existing => existing.PropertyType == baseProperty.PropertyType && existing.Name == baseProperty.Name);
                        if (index > -1) {
                            properties.RemoveAt(index);
                        }
                    }
                }
            }
            else if (IsInterface) {
                // Here only the name is compared, and each inherited property removes at most one
                // match.
                foreach (var   inheritedInterface in this.CollectInterfaces(this, new global::System.Collections.Generic.HashSet<global::System.Type>(), new global::System.Collections.Generic.HashSet<global::System.Type>())) { // recurse up the interface definitions
                    foreach (var  inheritedProperty in inheritedInterface.GetProperties()) {
                        var index = properties.FindIndex(existing => existing.Name == inheritedProperty.Name);
                        if (index > -1) {
                            properties.RemoveAt(index);
                        }
                    }
                }
            }
            return properties.ToArray();
        }
        /// <summary>
        /// Walks the interfaces depth-first: visited stops repeats and cycles, and the starting
        /// type is marked visited first, so it is never added to found. The node's extra interfaces
        /// are appended at every level, so each of them is visited once and recursed into as well.
        /// </summary>
        global::System.Collections.Generic.HashSet<global::System.Type> CollectInterfaces(global::System.Type type, global::System.Collections.Generic.HashSet<global::System.Type> found, global::System.Collections.Generic.HashSet<global::System.Type> visited) {
            if(visited.Contains(type)) {
                return found;
            }
            visited.Add(type);
            foreach (var interfaceType in type.GetInterfaces().Concat(Node.ExtraInterfaces())) {
                if(! visited.Contains(interfaceType)) {
                    found.Add(interfaceType);
                    this.CollectInterfaces(interfaceType, found, visited);
                }
            }
            return found;
        }
        public override global::System.Object InvokeMember(global::System.String name, global::System.Reflection.BindingFlags invokeAttr, global::System.Reflection.Binder binder, global::System.Object target, global::System.Object[] args, global::System.Reflection.ParameterModifier[] modifiers, global::System.Globalization.CultureInfo culture, global::System.String[] namedParameters) {
            throw new global::System.NotSupportedException();
        }
        /// <summary>
        /// The node can substitute a different runtime type; otherwise Inner is reported.
        /// </summary>
        public override global::System.Type UnderlyingSystemType => Node.UnderlyingTypeOverride() ?? Inner;
        protected override global::System.Boolean IsArrayImpl() {
            return Inner.IsArray;
        }
        protected override global::System.Boolean IsByRefImpl() {
            throw new global::System.NotSupportedException();
        }
        protected override global::System.Boolean IsCOMObjectImpl() {
            throw new global::System.NotSupportedException();
        }
        protected override global::System.Boolean IsPointerImpl() {
            throw new global::System.NotSupportedException();
        }
        protected override global::System.Boolean IsPrimitiveImpl() {
            throw new global::System.NotSupportedException();
        }
        public override global::System.Reflection.Assembly Assembly => Inner.Assembly;
        public override global::System.String AssemblyQualifiedName => Inner.AssemblyQualifiedName;
        /// <summary>
        /// Whenever the node declares a base type override, that value is used as is, with no
        /// fallback to Inner.
        /// </summary>
        public override global::System.Type BaseType => !Node.HasBaseTypeOverride() ? Inner.BaseType : Node.BaseTypeOverride();
        /// <summary>
        /// Built from the overridden parts: namespace Api.Models and name Pet give Api.Models.Pet,
        /// while an empty fixed namespace gives .Pet.
        /// </summary>
        public override global::System.String FullName => Namespace + "." + Name;
        /// <summary>
        /// A new Guid on every read, so two reads of the same wrapper never match.
        /// </summary>
        public override global::System.Guid GUID => global::System.Guid.NewGuid();
        protected override global::System.Reflection.PropertyInfo GetPropertyImpl(global::System.String name, global::System.Reflection.BindingFlags bindingAttr, global::System.Reflection.Binder binder, global::System.Type returnType, global::System.Type[] types, global::System.Reflection.ParameterModifier[] modifiers) {
            // Only the name is used, and the answer comes from Inner, so it can disagree with
            // GetProperties. An excluded or renamed property is still found here, and added ones
            // are not, unless Inner has the same name.
            return Inner.GetProperty(name);
        }
        protected override global::System.Boolean HasElementTypeImpl() {
            throw new global::System.NotSupportedException();
        }
        public override global::System.Type GetNestedType(global::System.String name, global::System.Reflection.BindingFlags bindingAttr) {
            return Inner.GetNestedType(name, bindingAttr);
        }
        public override global::System.Type[] GetNestedTypes(global::System.Reflection.BindingFlags bindingAttr) {
            return Inner.GetNestedTypes(bindingAttr);
        }
        public override global::System.Type GetInterface(global::System.String name, global::System.Boolean ignoreCase) {
            return Inner.GetInterface(name, ignoreCase);
        }
        /// <summary>
        /// Unlike GetGenericArguments, there is no fallback here: an empty node list gives an empty
        /// array.
        /// </summary>
        public override global::System.Type[] GenericTypeArguments => Node.GenericTypeArguments().ToArray();
        public override global::System.Type[] GetInterfaces() {
            return Inner.GetInterfaces();
        }
        public override global::System.Type GetGenericTypeDefinition() {
            // Returns null for a non-generic Inner instead of throwing.
            return Inner.IsGenericType ? Inner.GetGenericTypeDefinition() : null;
        }
        public override global::System.Type[] GetGenericArguments() {
            // Node arguments are used only when the list is non-empty, so a closed wrapper reports
            // the arguments filled in by GenericPropertyMapper or ResolveType.
            return Node.GenericArguments().Any() ? Node.GenericArguments().ToArray() : Inner.GetGenericArguments();
        }
        public override global::System.Type[] GetGenericParameterConstraints() {
            return Node.GenericConstraints().Any() ? Node.GenericConstraints().ToArray() : Inner.GetGenericParameterConstraints();
        }
        public override global::System.Array GetEnumValues() {
            return Inner.GetEnumValues();
        }
        public override global::System.String[] GetEnumNames() {
            return Inner.GetEnumNames();
        }
        /// <summary>
        /// All six operators defer to TypeExtensions.IsEquivalentTo and are chosen only when an
        /// operand is statically a WrappedType. Equals keeps the base behaviour, and GetHashCode
        /// uses Inner's.
        /// </summary>
        public static   global::System.Boolean operator ==(global::System.Type left, WrappedType right) {
            return TypeExtensions.IsEquivalentTo(left, right);
        }
        public static   global::System.Boolean operator !=(global::System.Type left, WrappedType right) {
            return ! TypeExtensions.IsEquivalentTo(left, right);
        }
        public static   global::System.Boolean operator ==(WrappedType left, global::System.Type right) {
            return TypeExtensions.IsEquivalentTo(left, right);
        }
        public static   global::System.Boolean operator !=(WrappedType left, global::System.Type right) {
            return ! TypeExtensions.IsEquivalentTo(left, right);
        }
        public static   global::System.Boolean operator ==(WrappedType left, WrappedType right) {
            return TypeExtensions.IsEquivalentTo(left, right);
        }
        public static   global::System.Boolean operator !=(WrappedType left, WrappedType right) {
            return ! TypeExtensions.IsEquivalentTo(left, right);
        }
        public override global::System.Int32 GetHashCode() {
            return Inner.GetHashCode();
        }
        public global::System.Object Clone() {
            // MemberwiseClone copies field references, so the clone shares the same Node, and any
            // override change shows in both.
            return MemberwiseClone();
        }
        public override global::System.Boolean Equals(global::System.Object other) {
            return base.Equals(other);
        }
        /// <summary>
        /// A generic type gets a fresh wrapper whose arguments are resolved recursively, so
        /// List&lt;Pet&gt; with Pet known reports the known entry's proxy as its argument. A
        /// non-generic type maps to the proxy of the single known metadata with that proxy type, or
        /// stays as it is; SingleOrDefault throws if two known entries match.
        /// </summary>
        global::System.Type ResolveType(global::System.Collections.Generic.List<global::App.Contracts.TypeMetadata> knownTypes, global::System.Type type) {
            if (type.IsGenericType) {
                var arguments = new global::System.Collections.Generic.List<global::System.Type>();
                foreach (var argument in type.GenericTypeArguments) {
                    arguments.Add(this.ResolveType(knownTypes, argument));
                }
                var wrapped = new WrappedType(type);
                // The metadata links itself to the wrapper as its Node, so the argument lists
                // filled here are the ones the wrapper reports.
                var metadata = new global::App.Contracts.TypeMetadata(knownTypes, wrapped);
                metadata.GenericArguments().AddRange(arguments);
                metadata.GenericTypeArguments().AddRange(arguments);
                return wrapped;
            }
            return knownTypes.SingleOrDefault(known => known.ProxyType() == type)?.ProxyType() ?? type;
        }
        internal static global::System.String NormalizeSeparators(global::System.String path) {
            // A null path stays null.
            return path?.Replace(Separator, ".");
        }
        global::System.Boolean IsDeclaredHere(global::System.Reflection.PropertyInfo property) {
            // Compares against Inner, not this wrapper, so properties inherited from base classes
            // are left out at this step.
            return property.DeclaringType == Inner;
        }
    }
}
