using System;
using System.Globalization;
using System.Reflection;

namespace App.Contracts
{
    /// <summary>
    /// A property that exists only on a generated type: a declaring type, a property type and a
    /// name. It has no accessors and no value on any CLR instance.
    /// </summary>
    internal class DerivedProperty : PropertyInfo
    {
        private readonly Type declaringType;
        private readonly Type propertyType;
        private readonly string name;

        public DerivedProperty(Type declaringType, Type propertyType, string name)
        {
            this.declaringType = declaringType;
            this.propertyType = propertyType;
            this.name = name;
        }

        public override Type DeclaringType => declaringType;

        public override Type ReflectedType => declaringType;

        public override Type PropertyType => propertyType;

        public override string Name => name;

        public override PropertyAttributes Attributes => PropertyAttributes.None;

        public override bool CanRead => true;

        public override bool CanWrite => true;

        public override MethodInfo[] GetAccessors(bool nonPublic) => Array.Empty<MethodInfo>();

        public override MethodInfo GetGetMethod(bool nonPublic) => null;

        public override MethodInfo GetSetMethod(bool nonPublic) => null;

        public override ParameterInfo[] GetIndexParameters() => Array.Empty<ParameterInfo>();

        /// <summary>
        /// No instance holds this property, so its value is always null.
        /// </summary>
        public override object GetValue(object obj, BindingFlags invokeAttr, Binder binder, object[] index, CultureInfo culture) => null;

        public override void SetValue(object obj, object value, BindingFlags invokeAttr, Binder binder, object[] index, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public override object[] GetCustomAttributes(bool inherit) => Array.Empty<object>();

        public override object[] GetCustomAttributes(Type attributeType, bool inherit) => Array.Empty<object>();

        public override bool IsDefined(Type attributeType, bool inherit) => false;
    }
}
