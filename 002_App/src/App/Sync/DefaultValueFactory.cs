/*
 * Produces sample instances for types by recursively building constructor arguments, caching each
 * created instance under its concrete type. Resolve is the entry point: after a full build it
 * resets the sample value provider's used values, so the next top-level call starts fresh.
 * Interfaces and abstract types map to the first implementation found in loaded assemblies; mapped
 * built-in types and enums come from the sample value provider; collections, arrays and
 * dictionaries become empty instances. With byPassInterface set, anything that is not such a value
 * resolves to null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using App.Contracts;
using App.Reflection.Proxies;

namespace App.Sync
{
    internal class DefaultValueFactory : ITypeCache
    {
        private readonly IInstanceFactory _instanceCreator;
        private readonly IInstanceProvider _sampleValueProvider;
        private readonly IParameterProvider _parameterProvider;

        /// <summary>
        /// Cache keyed by concrete type and filled only by Instantiate; it is checked before
        /// construction starts, so an already built type is returned as the same instance.
        /// </summary>
        private readonly Dictionary<Type, object> _objects = new Dictionary<Type, object>();

        /// <summary>
        /// Concrete types whose constructor arguments are being built, used to stop constructor
        /// cycles.
        /// </summary>
        private readonly HashSet<Type> _inProgress = new HashSet<Type>();

        public DefaultValueFactory(IInstanceFactory instanceCreator, IInstanceProvider sampleValueProvider, IParameterProvider parameterProvider)
        {
            _instanceCreator = instanceCreator;
            _sampleValueProvider = sampleValueProvider;
            _parameterProvider = parameterProvider;
        }

        public object Resolve(Type type, bool byPassInterface)
        {
            var construct = Construct_Internal(type, byPassInterface);

            _sampleValueProvider.ResetUsedValues();

            return construct;
        }

        private object Construct_Internal(Type type, bool byPassInterface)
        {
            // Collection types and concrete classes are used as given; only interfaces and
            // abstract types go through the assembly scan.
            var concreteType = App.Contracts.TypeExtensions.IsCollectionType(type) || (!type.IsInterface && !type.IsAbstract) ? type : FindConcreteType(type);
            if (concreteType == null && (type.IsInterface || type.IsAbstract))
            {
                // An interface or abstract type with no implementation yields null when bypassing,
                // otherwise a plain object placeholder.
                return byPassInterface ? null : new object();
            }

            if (concreteType != null && (BuiltInTypeMappings.HasMapping(concreteType) || concreteType.IsEnum))
            {
                // A wrapped type over a simple node yields the int 1 normally and 0 when
                // bypassing; otherwise the value is made for the inner type.
                if (concreteType is WrappedType wrappedType)
                {
                    if (wrappedType.Node.IsSimple())
                    {
                        return !byPassInterface ? 1 : 0;
                    }

                    return _sampleValueProvider.CreateDefaultValue(wrappedType.Inner, byPassInterface);
                }

                return _sampleValueProvider.CreateDefaultValue(concreteType, byPassInterface);
            }

            // Only non-value types reach this point, and bypassing returns null for all of them.
            if (byPassInterface)
            {
                return null;
            }

            if (App.Contracts.TypeExtensions.IsCollectionType(type))
            {
                // The first generic argument decides the element type, so IEnumerable<string>
                // becomes an empty List<string>.
                var listType = type.GetGenericArguments().First();
                return Activator.CreateInstance(typeof(List<>).MakeGenericType(listType));
            }

            var arrayType = type.IsArray ? type.GetElementType() : null;
            if (arrayType != null)
            {
                // Arrays become zero-length arrays of their element type, e.g. int[] gives new
                // int[0].
                return Array.CreateInstance(arrayType, 0);
            }

            if (type.IsGenericType)
            {
                // IDictionary<K,V> and Dictionary<K,V> both become an empty Dictionary<K,V> with
                // the same arguments.
                if (type.GetGenericTypeDefinition() == typeof(IDictionary<,>) || type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
                {
                    var keyType = type.GetGenericArguments().First();
                    var valueType = type.GetGenericArguments().Skip(1).First();
                    return Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(keyType, valueType));
                }
            }

            if (concreteType != null && _objects.ContainsKey(concreteType))
            {
                return _objects[concreteType];
            }

            // For example, if A's constructor takes B and B's takes A, the inner A resolves to
            // null, B is built and cached with a null argument, then A is built with that B.
            if (concreteType != null && _inProgress.Contains(concreteType))
            {
                return null;
            }

            // Parameters are built recursively, reusing cached instances; a type already under
            // construction further up resolves to null since caching happens only after
            // construction.
            var constructorParameters = _parameterProvider.GetConstructorParameters(concreteType);
            if (!constructorParameters.Any())
            {
                // A type without constructor parameters is created with null arguments and cached
                // at once.
                return Instantiate(concreteType, null);
            }

            var parameters = new object[constructorParameters.Length];
            _inProgress.Add(concreteType);
            try
            {
                for (var i = 0; i < constructorParameters.Length; i++)
                {
                    var parameterType = constructorParameters[i].ParameterType;
                    // The cache is looked up by the declared parameter type; an interface
                    // parameter misses it and goes through the recursion, which maps it to its
                    // concrete type.
                    parameters[i] = _objects.ContainsKey(parameterType) ? _objects[parameterType] : Construct_Internal(parameterType, false);
                }
            }
            finally
            {
                // Removal in finally keeps a failed nested build from leaving the type marked as
                // under construction for later calls.
                _inProgress.Remove(concreteType);
            }

            return Instantiate(concreteType, parameters);
        }

        public Dictionary<Type, object> InstanceCache => _objects;

        /// <summary>
        /// Exceptions from enumerating assembly types yield null, which Construct_Internal treats
        /// as having no implementation.
        /// </summary>
        private static Type FindConcreteType(Type interfaceType)
        {
            try
            {
                return AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(assembly => assembly.GetTypes())
                    .FirstOrDefault(type => !type.IsInterface && !type.IsAbstract && interfaceType.IsAssignableFrom(type));
            }
            catch
            {
                return null;
            }
        }

        private object Instantiate(Type type, object[] parameters)
        {
            var instance = _instanceCreator.CreateInstance(type, parameters);
            // Dictionary.Add throws if the type is already cached; callers check the cache before
            // getting here.
            _objects.Add(type, instance);
            return instance;
        }
    }
}
