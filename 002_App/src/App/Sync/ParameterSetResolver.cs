/*
 * Finds which properties of a type hold the value given to one chosen constructor argument.
 * Arguments come from the type cache and an instance comes from the instance factory. Property
 * values are then compared against the chosen argument. If the type has a definition with
 * parameters, that reflection result is replaced by a single DerivedProperty. Target, arguments
 * and matched properties are returned together in a PropertyValues.
 */
using System;
using System.Linq;
using App.Contracts;
using App.Reflection.Proxies;

namespace App.Sync
{
    internal class ParameterSetResolver : IMemberLookup
    {
        private readonly ITypeInfoProvider _typeInfoProvider;
        private readonly IInstanceFactory _instanceFactory;
        private readonly ITypeCache _typeCache;
        private readonly IParameterProvider _parameterProvider;

        public ParameterSetResolver(
            ITypeInfoProvider typeInfoProvider,
            IInstanceFactory instanceFactory,
            ITypeCache typeCache,
            IParameterProvider parameterProvider)
        {
            _typeInfoProvider = typeInfoProvider;
            _instanceFactory = instanceFactory;
            _typeCache = typeCache;
            _parameterProvider = parameterProvider;
        }

        /// <summary>
        /// genericArgIndex must be a valid parameter index: constructors[genericArgIndex] throws
        /// when it is out of range, including for a type with no constructor parameters.
        /// </summary>
        public PropertyValues CreateArgumentSet(Type type, int genericArgIndex)
        {
            var constructors = _parameterProvider.GetConstructorParameters(type);

            var constructorArgs = new object[constructors.Length];

            for (int i = 0; i < constructorArgs.Length; i++)
            {
                var parameterType = constructors[i].ParameterType;
                // Only the chosen position is resolved with the flag false; every other position
                // passes true.
                var isExcl = i != genericArgIndex;

                var arg = _typeCache.Resolve(parameterType, isExcl);

                constructorArgs[i] = arg;
            }

            var paramType = constructors[genericArgIndex].ParameterType;
            var instance = _instanceFactory.CreateInstance(type, constructorArgs);
            // A null instance or a null chosen argument falls through to the interface-only rule
            // in the helper below.
            var propertyInfos = GetPropertyInfosWhosValueReferenceEqualsToGenericParameter(type, instance, paramType, constructorArgs[genericArgIndex]);

            var propToMatchGenericParameter = GetTypeScriptTypesPropertyInfo(type, genericArgIndex);

            // When a definition with parameters exists, the reflection match is discarded. Target
            // and chosen argument become fresh objects, and the single property is named after the
            // definition's parameter at the same index.
            if (propToMatchGenericParameter != null)
            {
                instance = new object();
                constructorArgs[genericArgIndex] = new object();
                propertyInfos = new System.Collections.Generic.List<System.Reflection.PropertyInfo> { propToMatchGenericParameter };
            }

            var result = new PropertyValues();
            result.Target = instance;
            result.Arguments = constructorArgs;
            result.Properties = new System.Collections.Generic.List<System.Reflection.PropertyInfo>(propertyInfos);

            return result;
        }

        private DerivedProperty GetTypeScriptTypesPropertyInfo(Type type, int genericArgIndex)
        {
            var tsType = _typeInfoProvider.ResolveDefinition(type);

            if (tsType != null && tsType.Parameters.Any())
            {
                // The definition's parameters are indexed by the same genericArgIndex, so their
                // order must line up with the constructor's.
                var parameter = tsType.Parameters[genericArgIndex];

                return new DerivedProperty(parameter.ParameterType, type, parameter.Name);
            }

            return null;
        }

        private static System.Collections.Generic.IEnumerable<System.Reflection.PropertyInfo> GetPropertyInfosWhosValueReferenceEqualsToGenericParameter(
            Type type,
            object obj,
            Type genericParameterType,
            object val)
        {
            var result = new System.Collections.Generic.List<System.Reflection.PropertyInfo>();

            // Without both an instance and a value there is nothing to compare. The fallback
            // matches only an interface parameter type, and only when exactly one property
            // declared on this very type has that exact type; otherwise no properties are
            // returned.
            if (val == null || obj == null)
            {
                if (genericParameterType.IsInterface && type.GetProperties().Count(x => x.DeclaringType == type && x.PropertyType == genericParameterType) == 1)
                {
                    var propertyInfo = type.GetProperties().Single(x => x.DeclaringType == type && x.PropertyType == genericParameterType);
                    result.Add(propertyInfo);
                    return result;
                }
                else
                {
                    return new System.Reflection.PropertyInfo[0];
                }
            }

            foreach (var property in type.GetProperties())
            {
                var objValue = property.GetValue(obj);

                // Value-type properties compare with Equals because boxing yields separate
                // objects. Reference-type properties must hold the same instance, so two equal but
                // distinct strings do not match.
                if (property.PropertyType.IsValueType ? val.Equals(objValue) : val == objValue)
                {
                    result.Add(property);
                }
            }

            return result;
        }
    }
}
