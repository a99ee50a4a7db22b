using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using App.Contracts;

namespace App.Reflection.Proxies
{
    /// <summary>
    /// Stands for a type that exists only by name, such as a model written from a schema or a
    /// generic parameter. It declares no CLR members; what it reports beyond its name and
    /// namespace comes from the metadata node linked to it.
    /// </summary>
    internal class ItemRef : Type
    {
        private readonly string name;
        private readonly string ns;

        public ItemRef(string name, string ns)
        {
            this.name = name;
            this.ns = ns;
        }

        /// <summary>
        /// Set once the model for this name exists. Until then the type reports a plain class.
        /// </summary>
        public TypeMetadata Node { get; set; }

        public override string Name => name;

        public override string Namespace => ns;

        public override string FullName => string.IsNullOrEmpty(ns) ? name : ns + "." + name;

        public override string AssemblyQualifiedName => FullName;

        /// <summary>
        /// Named types are reported as part of the generator's own assembly.
        /// </summary>
        public override Assembly Assembly => typeof(ItemRef).Assembly;

        public override Module Module => Assembly.ManifestModule;

        public override Guid GUID => Guid.Empty;

        public override Type BaseType => null;

        public override Type UnderlyingSystemType => this;

        public override bool IsEnum => Node?.HasCustomValues == true;

        public override bool IsGenericParameter => Node?.IsGenericParameter == true;

        public override bool IsGenericTypeDefinition => Node?.IsGenericTypeDefinitionOverride() == true;

        /// <summary>
        /// A named type with type parameters is generic; a generic parameter never is.
        /// </summary>
        public override bool IsGenericType => IsGenericTypeDefinition || (!IsGenericParameter && Node?.TypeParameters.Any() == true);

        public override Type[] GetGenericArguments() => Node?.TypeParameters.ToArray() ?? EmptyTypes;

        /// <summary>
        /// A named type is its own definition.
        /// </summary>
        public override Type GetGenericTypeDefinition() => IsGenericType ? this : throw new InvalidOperationException();

        public override Type[] GetGenericParameterConstraints() => Node?.ConstraintTypes.ToArray() ?? EmptyTypes;

        public override string[] GetEnumNames() => Node?.EnumValues.Keys.ToArray() ?? Array.Empty<string>();

        public override Type[] GetInterfaces() => Node?.Interfaces.ToArray() ?? EmptyTypes;

        public override Type GetInterface(string name, bool ignoreCase)
        {
            var comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            return GetInterfaces().FirstOrDefault(candidate => string.Equals(candidate.Name, name, comparison));
        }

        protected override TypeAttributes GetAttributeFlagsImpl()
        {
            if (Node?.IsInterface == true)
            {
                return TypeAttributes.Public | TypeAttributes.Interface | TypeAttributes.Abstract;
            }
            return TypeAttributes.Public | TypeAttributes.Class;
        }

        public override object[] GetCustomAttributes(bool inherit) => Array.Empty<object>();

        public override object[] GetCustomAttributes(Type attributeType, bool inherit) => Array.Empty<object>();

        public override bool IsDefined(Type attributeType, bool inherit) => false;

        protected override ConstructorInfo GetConstructorImpl(BindingFlags bindingAttr, Binder binder, CallingConventions callConvention, Type[] types, ParameterModifier[] modifiers) => null;

        public override ConstructorInfo[] GetConstructors(BindingFlags bindingAttr) => Array.Empty<ConstructorInfo>();

        public override Type GetElementType() => null;

        public override EventInfo GetEvent(string name, BindingFlags bindingAttr) => null;

        public override EventInfo[] GetEvents(BindingFlags bindingAttr) => Array.Empty<EventInfo>();

        public override FieldInfo GetField(string name, BindingFlags bindingAttr) => null;

        public override FieldInfo[] GetFields(BindingFlags bindingAttr) => Array.Empty<FieldInfo>();

        public override MemberInfo[] GetMembers(BindingFlags bindingAttr) => Array.Empty<MemberInfo>();

        protected override MethodInfo GetMethodImpl(string name, BindingFlags bindingAttr, Binder binder, CallingConventions callConvention, Type[] types, ParameterModifier[] modifiers) => null;

        public override MethodInfo[] GetMethods(BindingFlags bindingAttr) => Array.Empty<MethodInfo>();

        public override Type GetNestedType(string name, BindingFlags bindingAttr) => null;

        public override Type[] GetNestedTypes(BindingFlags bindingAttr) => EmptyTypes;

        /// <summary>
        /// The generated properties live on the metadata node; the wrapper adds them.
        /// </summary>
        public override PropertyInfo[] GetProperties(BindingFlags bindingAttr) => Array.Empty<PropertyInfo>();

        protected override PropertyInfo GetPropertyImpl(string name, BindingFlags bindingAttr, Binder binder, Type returnType, Type[] types, ParameterModifier[] modifiers) => null;

        protected override bool HasElementTypeImpl() => false;

        protected override bool IsArrayImpl() => false;

        protected override bool IsByRefImpl() => false;

        protected override bool IsCOMObjectImpl() => false;

        protected override bool IsPointerImpl() => false;

        protected override bool IsPrimitiveImpl() => false;

        public override object InvokeMember(string name, BindingFlags invokeAttr, Binder binder, object target, object[] args, ParameterModifier[] modifiers, CultureInfo culture, string[] namedParameters)
        {
            throw new NotSupportedException();
        }
    }
}
