using System;
using Abstractions;
using App.Documents;
using App.OpenApi;
using App.Reflection.Proxies;
using Codegen.Core;
using ClassBuilder = App.Documents.IOwnerSchema;
using EmittedModel = App.OpenApi.EmittedNode;
using EnumBuilder = App.Documents.IPrimitiveSchema;

namespace Codegen.Angular;

/// <summary>
/// Transparent registry path wrapper for tracking path registrations.
/// </summary>
internal class ModelGenerator : IFileWriter
{

	/// <summary>
	/// Registers definitions within services using a transparent registry path handling.
	/// </summary>
	public void GenerateNamedType( SchemaDefinition definition, string typeName, GeneratorOptions options, Action<ExtractionSelector> childCallback, out EmittedMethod definitionPath )
	{
		if ( definition == null )
			throw new ArgumentNullException( nameof( definition ) );
		if ( string.IsNullOrEmpty( typeName ) )
			throw new ArgumentException( @"Type name cannot be null or empty", nameof( typeName ) );

		EmittedMethod? path = null;
		definition.AddDirectory( GetDirectory( typeName, false, options ), ( SchemaDefinition dir ) => dir.AddType( typeName, ( ExtractionSelector d ) => childCallback?.Invoke( d ), out path ) );
		definitionPath = path;
	}

	/// <summary>
	/// Registers enum definitions using a transparent registry path handling.
	/// </summary>
	public void GenerateEnum( SchemaDefinition definition, Type enumType, GeneratorOptions options, Action<EnumBuilder> childCallback, out EmittedClass definitionPath )
	{
		if ( definition == null )
			throw new ArgumentNullException( nameof( definition ) );
		if ( enumType == null )
			throw new ArgumentNullException( nameof( enumType ) );

		EmittedClass? path = null;
		definition.AddDirectory( GetDirectory( enumType.Name, false, options ), ( SchemaDefinition dir ) => dir.AddEnum( enumType, ( EnumBuilder d ) => childCallback?.Invoke( d ), out path ) );
		definitionPath = path;
	}

	/// <summary>
	/// Registers class definitions using a transparent registry path handling.
	/// </summary>
	public void GenerateClass( SchemaDefinition definition, Type classType, GeneratorOptions options, Action<ClassBuilder> childCallback, out EmittedModel definitionPath )
	{
		if ( definition == null )
			throw new ArgumentNullException( nameof( definition ) );
		if ( classType == null )
			throw new ArgumentNullException( nameof( classType ) );

		EmittedModel? path = null;
		definition.AddDirectory( GetDirectory( classType.Name, false, options ), ( SchemaDefinition dir ) => dir.AddClass( classType, ( ClassBuilder d ) => childCallback?.Invoke( d ), out path ) );
		definitionPath = path;
	}

	/// <summary>
	/// Registers files using a transparent registry path handling.
	/// </summary>
	public void GenerateFile( SchemaDefinition definition, string fileName, string? fileExtension, GeneratorOptions options, Action<DeclarationSet> childCallback, out IResolverSource definitionPath )
	{
		if ( definition == null )
			throw new ArgumentNullException( nameof( definition ) );
		if ( string.IsNullOrEmpty( fileName ) )
			throw new ArgumentException( @"File name cannot be null or empty", nameof( fileName ) );

		// Determine the path grouping based on generator context
		string? directory = GetDirectory( fileExtension ?? fileName, false, options );

		// Create a directory registry for proper path tracking
		if ( !string.IsNullOrEmpty( directory ) )
		{
			IResolverSource? fileDefinitionPath = null;

			// Register the directory first to ensure it exists in the registry
			definition.AddDirectory( directory, ( SchemaDefinition dir ) =>
			{
				// Then register the file within the directory
				dir.AddFile( fileName, childCallback, out fileDefinitionPath );
			} );
			definitionPath = fileDefinitionPath;
		}
		else
		{
			// Fallback to regular file registration
			definition.AddFile( fileName, childCallback, out definitionPath );
		}
	}

	/// <summary>
	/// Determines the appropriate path grouping based on generator settings.
	/// </summary>
	private string? GetDirectory( string fileExtension, bool isClass, GeneratorOptions options )
	{
		// By default, organize by type in subdirectories
		if ( !isClass )
		{
			return "models"; // All other types go under 'models'
		}
		return "services"; // Services go under 'services'
	}
}
