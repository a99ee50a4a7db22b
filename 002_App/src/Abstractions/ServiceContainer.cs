using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Abstractions;

/// <summary>
/// Simple C# dependency injection container that supports constructor injection.
/// </summary>
internal class ServiceContainer
{
	/// <summary>
	/// Registry of types and their implementation mappings.
	/// </summary>
	private readonly IDictionary<Type, Type> registrations = new Dictionary<Type, Type>();

	/// <summary>
	/// Cache of already created singleton instances.
	/// </summary>
	private readonly IDictionary<Type, object> singletons = new Dictionary<Type, object>();

	/// <summary>
	/// Direct instance registrations.
	/// </summary>
	private readonly IDictionary<Type, object> instances = new Dictionary<Type, object>();

	/// <summary>
	/// Factory method registrations for complex dependency creation.
	/// </summary>
	private readonly IDictionary<Type, Func<ServiceContainer, object>> factories = new Dictionary<Type, Func<ServiceContainer, object>>();

	/// <summary>
	/// Registers a dependency while preserving the requested logical identity.
	/// </summary>
	public void Register<TType, T1 >() where T1 : class, TType
	{
		// The registration is keyed by the requested type, so resolving TType yields a T1
		// instance.
		AddRegistration( typeof( TType ), typeof( T1 ) );
	}

	/// <summary>
	/// Registers a type and its implementation.
	/// </summary>
	public void RegisterSelf<T0>()
	{
		Type type = typeof( T0 );
		AddRegistration( type, type );
	}

	/// <summary>
	/// Registers a type and its implementation.
	/// </summary>
	public void RegisterType( Type type )
	{
		AddRegistration( type, type );
	}

	/// <summary>
	/// Registers a type with a specific implementation.
	/// </summary>
	public void RegisterMapping( Type type, Type implementationType )
	{
		AddRegistration( type, implementationType );
	}

	/// <summary>
	/// Registers a factory method for creating instances of a specific type.
	/// </summary>
	public void RegisterFactory<TType>( Func<ServiceContainer, object> factory )
	{
		AddFactory( typeof( TType ), factory );
	}

	/// <summary>
	/// Registers an instance.
	/// </summary>
	public void RegisterInstance<TType>( object instance )
	{
		// The instance is stored under its runtime type, and resolving TType finds it through the
		// mapping to that type.
		Type type = typeof( TType );
		Type implementationType = instance.GetType();
		AddRegistration( type, implementationType );

		if ( instances.ContainsKey( implementationType ) )
		{
			instances[implementationType] = instance;
		}
		else
		{
			instances.Add( implementationType, instance );
		}
	}

	/// <summary>
	/// Gets an instance of the specified type from the container.
	/// </summary>
	public T0? Resolve<T0>()
		where T0 : class
	{
		// The result is cast with as, so an object of another type yields null rather than an
		// exception.
		return ResolveType( typeof( T0 ), typeof( T0 ) ) as T0;
	}

	/// <summary>
	/// Gets an instance of the specified type from the container.
	/// </summary>
	public object? ResolveObject( Type type )
	{
		return ResolveType( type, type );
	}

	/// <summary>
	/// Same as Register; the generation engine's registry uses this name.
	/// </summary>
	public void Add<TType, T1>() where T1 : class, TType
	{
		Register<TType, T1>();
	}

	/// <summary>
	/// Same as RegisterInstance.
	/// </summary>
	public void Add<TType>( object instance )
	{
		RegisterInstance<TType>( instance );
	}

	/// <summary>
	/// Same as Resolve.
	/// </summary>
	public T0? Get<T0>()
		where T0 : class
	{
		return Resolve<T0>();
	}

	/// <summary>
	/// Clears all singleton instances that are cached providing a 'fresh' environment.
	/// </summary>
	public void ClearSingletons()
	{
		// Clear cached instances
		singletons.Clear();
	}

	/// <summary>
	/// Clears all registrations and cached instances, providing a completely fresh environment.
	/// This is useful for testing or benchmarking scenarios where a clean container state is needed.
	/// </summary>
	public void ClearAll()
	{
		// Clear all registrations and cached instances
		instances.Clear();
		// Registrations and factories are kept, so types stay resolvable but are rebuilt on the
		// next request.
		singletons.Clear();
	}

	/// <summary>
	/// Internal registration method.
	/// </summary>
	private void AddRegistration( Type type, Type implementationType )
	{
		// A second registration for the same type replaces the first mapping.
		if ( registrations.ContainsKey( type ) )
		{
			registrations[type] = implementationType;
		}
		else
		{
			registrations.Add( type, implementationType );
		}
	}

	/// <summary>
	/// Internal factory registration method.
	/// </summary>
	private void AddFactory( Type type, Func<ServiceContainer, object> factory )
	{
		// Unlike type mappings, the first factory registered for a type wins and later ones are
		// ignored.
		if ( !factories.ContainsKey( type ) )
		{
			factories.Add( type, factory );
		}
	}

	/// <summary>
	/// Gets an instance of the specified type.
	/// </summary>
	private object? ResolveType( Type requestedType, Type type )
	{
		Type targetType;
		// A closed generic type with no exact mapping is built from the mapping of its open
		// definition, for example a request for Foo<int> uses the implementation registered for
		// Foo<>.
		if ( type.IsGenericType && !registrations.ContainsKey( type ) )
		{
			Type genericTypeDefinition = type.GetGenericTypeDefinition();
			targetType = GetImplementationType( requestedType, genericTypeDefinition ).MakeGenericType( type.GetGenericArguments() );
		}
		else
		{
			// A factory is called on every resolve, and its result is never cached.
			if ( factories.ContainsKey( type ) )
			{
				return factories[type]( this );
			}
			targetType = GetImplementationType( requestedType, type );
		}

		// Instances and cached singletons are looked up by implementation type, so two interfaces
		// that map to one class share one object.
		if ( instances.ContainsKey( targetType ) )
		{
			return instances[targetType];
		}
		if ( singletons.ContainsKey( targetType ) )
		{
			return singletons[targetType];
		}

		// Only the first public constructor is used; a type with no public constructor goes to
		// Activator and fails there.
		ConstructorInfo? constructor = targetType.GetConstructors().FirstOrDefault();
		if ( ( constructor == null ) || !constructor.GetParameters().Any() )
		{
			return CreateSingleton( targetType );
		}

		// Resolve constructor dependencies
		ParameterInfo[] parameters = constructor.GetParameters();
		object?[] dependencies = new object[parameters.Length];

		for ( int i = 0; i < parameters.Length; i++ )
		{
			Type parameterType = parameters[i].ParameterType;

			// First check if there's a singleton instance already created
			dependencies[i] = singletons.ContainsKey( parameterType )
				? singletons[parameterType]
				: ResolveType( type, parameterType )!;
		}

		return CreateSingleton( targetType, dependencies );
	}

	/// <summary>
	/// Creates an instance and caches it as a singleton.
	/// </summary>
	private object? CreateSingleton( Type type, params object?[] args )
	{
		object instance = Activator.CreateInstance( type, args )!;
		// Add throws if the type is already cached; this is reached only after the cache lookups
		// above have missed.
		singletons.Add( type, instance );
		return instance;
	}

	/// <summary>
	/// Determines the concrete type to instantiate for a requested registration.
	/// </summary>
	private Type GetImplementationType( Type requestedType, Type type )
	{
		if ( !registrations.ContainsKey( type ) )
		{
			// The message names the outer type when a dependency lookup fails, which makes it
			// clear which constructor needed it.
			throw new InvalidOperationException( requestedType == type
				? $"Unable to activate type '{requestedType.FullName}'."
				: $"Unable to resolve type '{type.FullName}' while attempting to activate '{requestedType.FullName}'." );
		}

		return registrations[type];
	}
}
