/*
 * ServiceContainer is a small reflection-based container. Service types are mapped to
 * implementation types, and types may also have factories or pre-registered instances. Resolving
 * checks in this order: generic-definition lookup, factory, registered instance, cached singleton.
 * If none of these applies, it builds the type through its first public constructor, resolving
 * each parameter recursively. Every object it constructs is cached by implementation type. Reset
 * and ClearSingletons drop cached objects but keep the mappings and factories.
 */
using System;
using System.Collections.Generic;

namespace App.Documents {
    internal class ServiceContainer {
        /// <summary>
        /// A later registration for the same service type replaces the earlier mapping.
        /// </summary>
        public void Register<T0, T1>() where T1 : class, T0 {
            AddMapping(typeof(T0), typeof(T1));
        }

        public void Register<T0> () {
            Type type = typeof(T0);
            AddMapping(type, type);
        }

        public void Register(Type serviceType) {
            AddMapping(serviceType, serviceType);
        }

        public void Register(Type serviceType, Type implementationType) {
            AddMapping(serviceType, implementationType);
        }

        /// <summary>
        /// The first factory registered for a type wins, and later ones are ignored. Its result is
        /// never cached, so each resolve calls the factory again.
        /// </summary>
        public void RegisterFactory<T0>(Func<ServiceContainer, object> factory) {
            AddFactory(typeof(T0), factory);
        }

        /// <summary>
        /// The instance must be non-null, because GetType is called on it. It is stored under its
        /// runtime type, so two services registered with objects of the same runtime type both
        /// resolve to the latest object.
        /// </summary>
        public void RegisterInstance<T0>(object instance) {
            Type serviceType = typeof(T0);
            Type instanceType = instance.GetType();
            AddMapping(serviceType, instanceType);

            if (instances.ContainsKey(instanceType)) {
                instances[instanceType] = instance;
            } else {
                instances.Add(instanceType, instance);
            }
        }

        /// <summary>
        /// The `as` cast returns null if the built object is not a T0, for example when a factory
        /// returns some other type.
        /// </summary>
        public T0 Resolve<T0>() where T0 : class {
            return ResolveCore(typeof(T0), typeof(T0)) as T0;
        }

        public object Resolve(Type serviceType) {
            return ResolveCore(serviceType, serviceType);
        }

        public void ClearSingletons() {
            singletons.Clear();
        }

        public void Reset() {
            instances.Clear();
            singletons.Clear();
        }

        private void AddMapping(Type serviceType, Type implementationType) {
            if (mappings.ContainsKey(serviceType)) {
                mappings[serviceType] = implementationType;
            } else {
                mappings.Add(serviceType, implementationType);
            }
        }
        private void AddFactory(Type serviceType, Func<ServiceContainer, object> factory) {
            if (!factories.ContainsKey(serviceType)) {
                factories.Add(serviceType, factory);
            }
        }
        /// <summary>
        /// requestedType is used only for error messages. A closed generic type without an exact
        /// mapping goes through its generic definition and skips the factory lookup. For example,
        /// with IRepo&lt;&gt; mapped to Repo&lt;&gt;, resolving IRepo&lt;Foo&gt; builds
        /// Repo&lt;Foo&gt;.
        /// </summary>
        private object ResolveCore(Type requestedType, Type serviceType) {
            Type implementationType;
            if (serviceType.IsGenericType && !mappings.ContainsKey(serviceType)) {
                Type type = serviceType.GetGenericTypeDefinition();
                implementationType = GetImplementationType(requestedType, type).MakeGenericType(serviceType.GetGenericArguments());
            } else {
                if (factories.ContainsKey(serviceType)) {
                    return factories[serviceType](this);
                }
                implementationType = GetImplementationType(requestedType, serviceType);
            }

            if (instances.ContainsKey(implementationType)) {
                return instances[implementationType];
            }

            if (singletons.ContainsKey(implementationType)) {
                return singletons[implementationType];
            }

            // Only public constructors are considered, and the first one returned is used. With no
            // public constructor, or one without parameters, Activator is called with no
            // arguments.
            System.Reflection.ConstructorInfo[] constructors = implementationType.GetConstructors();
            System.Reflection.ConstructorInfo constructor = System.Linq.Enumerable.FirstOrDefault<System.Reflection.ConstructorInfo>(constructors);

            if (constructor == null || !System.Linq.Enumerable.Any<System.Reflection.ParameterInfo>(constructor.GetParameters())) {
                return CreateInstance(implementationType);
            }

            System.Reflection.ParameterInfo[] parameters = constructor.GetParameters();
            object[] arguments = new object[parameters.Length];

            for (int index = 0; index < parameters.Length; index++) {
                Type type = parameters[index].ParameterType;
                // The singleton cache is keyed by implementation type, so this shortcut hits only
                // when the parameter type is a concrete type that was already built. Otherwise the
                // parameter is resolved recursively, and the outer service is passed as
                // requestedType for the error message.
                arguments[index] = singletons.ContainsKey(type) ? singletons[type] : ResolveCore(serviceType, type);
            }

            return CreateInstance(implementationType, arguments);
        }
        /// <summary>
        /// Caching here is what makes each mapped type a singleton within this container.
        /// </summary>
        private object CreateInstance(Type type, params object[] args) {
            object instance = System.Activator.CreateInstance(type, args);
            singletons.Add(type, instance);
            return instance;
        }
        /// <summary>
        /// A missing mapping while building a dependency yields an error naming both the missing
        /// type and the service that was being activated.
        /// </summary>
        private Type GetImplementationType(Type requestedType, Type serviceType) {
            if (!mappings.ContainsKey(serviceType)) {
                throw new InvalidOperationException(
                    requestedType == serviceType
                        ? $"Unable to activate type '{requestedType.FullName}'."
                        : $"Unable to resolve type '{serviceType.FullName}' while attempting to activate '{requestedType.FullName}'."
                );
            }

            return mappings[serviceType];
        }

        /// <summary>
        /// Maps service types to implementation types, filled by every Register overload and by
        /// RegisterInstance.
        /// </summary>
        private readonly IDictionary<Type, Type> mappings = new System.Collections.Generic.Dictionary<Type, Type>();
        private readonly IDictionary<Type, object> singletons = new System.Collections.Generic.Dictionary<Type, object>();
        /// <summary>
        /// Objects supplied through RegisterInstance, keyed by runtime type. They are checked
        /// before constructed singletons.
        /// </summary>
        private readonly IDictionary<Type, object> instances = new System.Collections.Generic.Dictionary<Type, object>();
        private readonly IDictionary<Type, Func<ServiceContainer, object>> factories = new Dictionary<Type, Func<ServiceContainer, object>>();
    }
}
