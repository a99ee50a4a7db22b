using System;
using System.Collections.Generic;
using Abstractions;
using App.Documents;
using App.Reflection.Proxies;

namespace Codegen.Angular;

/// <summary>
/// Resolves type references and handles circular dependencies between schema definitions.
/// </summary>
internal class SchemaResolver : ITypeSanitizer
{
	private readonly ComponentsModel componentsModel;
	/// <summary>
	/// This is a per-resolver cache; componentsModel.ResolvedSchemas is the shared one that other
	/// resolvers see.
	/// </summary>
	private readonly Dictionary<PathEntry, ExtractedValue> resolvedTypes = new();

	public SchemaResolver( ComponentsModel dependencyPathRegistry )
	{
		this.componentsModel = dependencyPathRegistry;
	}

	/// <summary>
	/// Resolves an imported type using the circular import prevention system.
	/// </summary>
	/// <param name="schemaType">The operation schema type to resolve.</param>
	/// <returns>The resolved imported type.</returns>
	public ExtractedValue? ResolveReference( ParameterDetails? schemaType )
	{
		if ( schemaType?.DataType == null )
		{
			return null;
		}

		ExtractedValue resolvedType = BuildSchema( schemaType.DataType );

		// honor heritage typing
		if ( schemaType.IsArray && schemaType.ItemType != null )
		{
			ExtractedValue parentType = BuildSchema( schemaType.ItemType );
			ExtractedValue combinedType = new() { Source = schemaType.DataType };
			combinedType.SetBinding( parentType.GetBinding() );
			combinedType.SetClrType( parentType.GetClrType() );
			combinedType.SetName( parentType.GetName() );
			combinedType.SetArgument( parentType.GetArgument() );
			return combinedType;
		}

		return resolvedType;
	}

	/// <summary>
	/// Resolves a schema type reference to its corresponding C# type.
	/// </summary>
	public ExtractedValue? ResolveSchema( PathEntry? schema )
	{
		if ( schema == null )
		{
			return null;
		}

		// Check import circle resolver layer
		return BuildSchema( schema );
	}

	/// <summary>
	/// Resolves the type reference for a schema node.
	/// </summary>
	public ExtractedValue BuildSchema( PathEntry schema )
	{
		// Check prototype registry
		if ( resolvedTypes.TryGetValue( schema, out ExtractedValue? existedType ) )
		{
			return existedType;
		}

		// Resolve reference registry identities first
		if ( !string.IsNullOrEmpty( schema.FullReference ) )
		{
			// A named reference that is not a schema node becomes a binding-only value, and one
			// that is a schema node replaces the schema before the lookups below.
			if ( componentsModel.NamedReferences.TryGetValue( schema.FullReference!, out IMetadataBag? registeredTarget ) )
			{
				if ( registeredTarget is not PathEntry nodeTarget )
				{
					ExtractedValue imported = new() { Source = schema };// Registry nodes remain traceable lookups
					imported.SetBinding( registeredTarget );
					resolvedTypes[schema] = imported;
					return imported;
				}

				schema = nodeTarget;
			}
		}

		// check global import project
		if ( componentsModel.ResolvedSchemas.TryGetValue( schema, out ExtractedValue? moduleIndexType ) )
		{
			resolvedTypes[schema] = moduleIndexType;
			return moduleIndexType;
		}

		// The value is cached in both maps before its children are resolved, so a circular
		// reference gets this partly filled object back instead of recursing forever.
		ExtractedValue dependency = new() { Source = schema };
		resolvedTypes[schema] = dependency;

		// Register imports for import cycle prevention
		componentsModel.ResolvedSchemas[schema] = dependency;

		// Setup import context according to the schema type
		if ( schema.Info == SchemaKind.Primitive )
		{
			// Create system type
			dependency.SetClrType( GetPrimitiveType( schema ) );

			// Map the primitive layers.
			dependency.SetName( GetPrimitiveTypeName( schema ) );
		}
		else
			if ( schema.Info == SchemaKind.Any )
			{
				// Any type should be object in TypeScript
				dependency.SetClrType( typeof(object) );
			}
			else
				if ( schema.Info == SchemaKind.Array )
				{
					// Array and dictionary values copy the item type's data, so no collection
					// wrapper appears in the result; the copy is made before a circular child has
					// been filled in.
					if ( schema.ArrayInfo != null )
					{
						// Preserve direct array typing without collection wrappers.
						if ( schema.ArrayInfo!.ItemSchema != null )
						{
							ExtractedValue dependencyDependency = BuildSchema( schema.ArrayInfo!.ItemSchema! );
							dependency.SetBinding( dependencyDependency.GetBinding() );
							dependency.SetClrType( dependencyDependency.GetClrType() );
							dependency.SetName( dependencyDependency.GetName() );
						}
					}
				}
				else
					if ( schema.Info == SchemaKind.Dictionary )
					{
						// Generic map/dictionary references are dynamic.
						if ( schema.DictionaryInfo?.ValueType != null )
						{
							ExtractedValue propertyImportedType = BuildSchema( schema.DictionaryInfo!.ValueType! );
							dependency.SetBinding( propertyImportedType.GetBinding() );
							dependency.SetClrType( propertyImportedType.GetClrType() );
							dependency.SetName( propertyImportedType.GetName() );
							dependency.SetArgument( propertyImportedType.GetArgument() );
						}
					}
					else
						if ( schema.Info == SchemaKind.Null )
						{
							// Null schemas explicitly clear both the CLR type and the name.
							dependency.SetClrType( null );
							dependency.SetName( null );
						}
						else
							if ( schema.Info == SchemaKind.Object )
							{
								dependency.SetClrType( typeof(object) );
							}

		return dependency;
	}

	/// <summary>
	/// Resolves all type references in a collection of schemas.
	/// Ensures that all referenced types are properly registered in the reference resolution system.
	/// </summary>
	public void ResolveAll( List<PathEntry> schemas )
	{
		// One visited set is shared across all roots, so each schema is walked once per call.
		HashSet<PathEntry> visited = [];
		foreach ( PathEntry schema in schemas )
		{
			ResolveRecursive( schema, visited );
		}
	}

	private ExtractedValue ResolveRecursive( PathEntry schema, HashSet<PathEntry> visited )
	{
		// Prevent infinite recursion by checking if we've already visited this schema
		if ( !visited.Add( schema ) )
		{
			// Return cached if available
			if ( resolvedTypes.TryGetValue( schema, out ExtractedValue? cachedType ) )
			{
				return cachedType;
			}
			// Return a basic import project as a fallback
			if ( componentsModel.ResolvedSchemas.TryGetValue( schema, out ExtractedValue? basicType ) )
			{
				return basicType;
			}
			return new() { Source = schema };
		}

		ExtractedValue result = BuildSchema( schema );

		// Recursively process nested types
		ProcessNestedTypes( schema, visited );

		return result;
	}

	/// <summary>
	/// Gets the corresponding C# system type for a schema primitive type.
	/// </summary>
	public Type? GetPrimitiveType( PathEntry schema )
	{
		if ( schema.Info != SchemaKind.Primitive )
		{
			return null;
		}

		// Map OpenAPI types to DotNet types
		return schema.Name?.ToLowerInvariant() switch
		{
			"string" => typeof(string),
			"number" => schema.PrimitiveInfo?.Title switch
			{
				"float" => typeof(float),
				"double" => typeof(double),
				"int32" => typeof(int),
				"int64" => typeof(long),
				_ => typeof(double)
			},
			"integer" => schema.PrimitiveInfo?.Title switch
			{
				"int32" => typeof(int),
				"int64" => typeof(long),
				_ => typeof(int)
			},
			"boolean" => typeof(bool),
			"object" => typeof(object),
			_ => null
		};
	}

	private string? GetPrimitiveTypeName( PathEntry schema )
	{
		if ( schema.Info != SchemaKind.Primitive )
		{
			return null;
		}

		// Both number and integer map to the TypeScript name number; object yields no name.
		return schema.Name?.ToLowerInvariant() switch
		{
			"string" => "string",
			"number" => "number",
			"integer" => "number",
			"boolean" => "boolean",
			"bigint" => "bigint",
			"object" => null,
			_ => null
		};
	}

	/// <summary>
	/// Recursively processes nested types in a schema to ensure they are all properly registered.
	/// </summary>
	private void ProcessNestedTypes( PathEntry schema, HashSet<PathEntry> visited )
	{
		// Process array items
		if ( schema.ArrayInfo?.ItemSchema != null )
		{
			ResolveRecursive( schema.ArrayInfo!.ItemSchema!, visited );
		}

		// Process properties
		if ( schema.ObjectInfo?.Properties != null )
		{
			// Every property is walked through each of its three linked schemas when present.
			foreach ( Section propSchema in schema.ObjectInfo!.Properties!.Values )
			{
				if ( propSchema.ResolvedType != null )
				{
					ResolveRecursive( propSchema.ResolvedType!, visited );
				}
				if ( propSchema.ItemType != null )
				{
					ResolveRecursive( propSchema.ItemType!, visited );
				}
				if ( propSchema.DictionaryValueType != null )
				{
					ResolveRecursive( propSchema.DictionaryValueType!, visited );
				}
			}
		}

		// Process inheritance (allOf)
		if ( schema.UnionInfo?.MemberTypes != null )
		{
			foreach ( PathEntry allOfSchema in schema.UnionInfo!.MemberTypes! )
			{
				if ( allOfSchema != null )
				{
					ResolveRecursive( allOfSchema, visited );
				}
			}
		}

		// Process item schemas for arrays
		if ( schema.DictionaryInfo?.ValueType != null )
		{
			ResolveRecursive( schema.DictionaryInfo!.ValueType!, visited );
		}

		// Process the referenced type
		if ( schema.ReferenceInfo?.TargetType != null )
		{
			ResolveRecursive( schema.ReferenceInfo!.TargetType!, visited );
		}
	}
}
