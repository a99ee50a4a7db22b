using System;
using System.Collections.Generic;
using App.Documents;
using App.Reflection.Proxies;
using Codegen.Core;

namespace Abstractions;

/// <summary>
/// Registers definitions for Angular services.
/// </summary>
internal abstract class OpenApiBuilder<T0 >
	where T0 : class
{
	protected ServiceContainer Container { get; private set; }

	protected SchemaDefinition Document { get; private set; }

	protected ComponentsModel ComponentRegistry { get; private set; }

	protected T0 Options { get; private set; }

	protected IResolverSource? UnionTypesFile { get; private set; }

	protected IResolverSource? AliasTypesFile { get; private set; }

	protected IResolverSource? DictionaryTypesFile { get; private set; }

	/// <summary>
	/// Generates Angular Services based on OpenAPI specification.
	/// </summary>
	/// <param name="openApiSource">OpenAPI specification file</param>
	/// <param name="options">Angular generator options</param>
	/// <returns>Collection of generated files.</returns>
	public SchemaDefinition Build( string openApiSource, T0? options = null, IFilterProvider? openApiOptions = null )
	{

		// Loading and validation run before any container or options exist, so a bad source fails
		// without building anything.
		ApiDescription extractionResult = LoadExtraction( openApiSource, openApiOptions );
		ValidateExtraction( extractionResult );

		// Document is created before the container because the container registers it as an
		// instance in CreateContainer.
		Document = ContextFactory.CreateContext();

		// Create a default configuration if options are not provided
		if ( options == null )
			options = CreateDefaultOptions();
		// Options must be set before CreateContainer, which passes it to ConfigureContainer.
		Options = options;

		// Create service provider
		Container = CreateContainer( Document, Options );

		// ComponentRegistry is resolved before GenerateServices, which adds the alias index to it.
		ComponentRegistry = Container.Resolve<ComponentsModel>(); // Register hierarchy registry
		if ( openApiOptions != null )
		{
			ComponentRegistry.TypeMappings = openApiOptions.TypeMappings;
		}

		// Register Angular services
		GenerateServices( extractionResult );
		// RegisterExtraction and ProcessExtraction run only after all services are generated and
		// the container has been started.
		RegisterExtraction( extractionResult );
		ProcessExtraction( extractionResult );

		return this.Document;
	}

	/// <summary>
	/// Template method for extracting OpenAPI documents.
	/// </summary>
	protected virtual ApiDescription LoadExtraction( string openApiSource, IFilterProvider? openApiOptions = null )
	{

		// Validate input
		if ( string.IsNullOrEmpty( openApiSource ) )
		{
			throw new ArgumentNullException( nameof( openApiSource ) );
		}

		bool openApiGeneratorMode;
		// An operation or header filter selects the FilterOptions overload; without one, only the
		// enabled flag is passed and a missing provider counts as disabled.
		// Type mappings select it too, since only FilterOptions carries them to the loader.
		if ( ( openApiOptions != null ) && ( ( openApiOptions.OperationFilter != null ) || ( openApiOptions.HeaderFilter != null ) || ( openApiOptions.TypeMappings.Count > 0 ) ) )
		{
			FilterOptions composedReferenceContext = new();
			composedReferenceContext.Enabled = openApiOptions.IsEnabled;
			composedReferenceContext.OperationFilter = openApiOptions.OperationFilter;
			composedReferenceContext.HeaderFilter = openApiOptions.HeaderFilter;
			composedReferenceContext.TypeMappings = openApiOptions.TypeMappings;
			return OpenApiDocumentLoader.LoadFromSource( openApiSource, composedReferenceContext );
		}
		openApiGeneratorMode = openApiOptions?.IsEnabled == true;
		return OpenApiDocumentLoader.LoadFromSource( openApiSource, openApiGeneratorMode );
	}

	/// <summary>
	/// Template method for validating extraction results before generation.
	/// </summary>
	protected virtual void ValidateExtraction( ApiDescription? extractionResult )
	{

		if ( extractionResult == null )
		{
			throw new ArgumentNullException( nameof( extractionResult ) );
		}

		// Paths and Operations are both required; later steps read Paths directly without a null
		// check.
		if ( extractionResult.Paths() == null )
		{
			throw new InvalidOperationException( "OpenAPI extraction failed: missing types" );
		}

		if ( extractionResult.Operations() == null )
		{
			throw new InvalidOperationException( "OpenAPI extraction failed: missing operations" );
		}
	}

	/// <summary>
	/// Template method for creating a dependency container.
	/// </summary>
	protected virtual ServiceContainer CreateContainer( SchemaDefinition definition, T0 options )
	{

		// Common services are registered first so that ConfigureContainer can replace any of them,
		// since a later registration overwrites the mapping.
		ServiceContainer container = new ();

		// Register common services
		ProjectCompiler.RegisterCommonServices( container );

		// Register the definition
		container.RegisterInstance<SchemaDefinition>( definition );

		// Register custom services
		ConfigureContainer( container, options );

		return container;
	}

	/// <summary>
	/// Template method for custom service initialization.
	/// </summary>
	protected abstract T0 CreateDefaultOptions();

	/// <summary>
	/// Template method for custom service registration.
	/// </summary>
	protected abstract void ConfigureContainer( ServiceContainer container, T0 options );

	/// <summary>
	/// Template method for registering the extraction result.
	/// </summary>
	protected abstract void RegisterExtraction( ApiDescription extractionResult );

	/// <summary>
	/// Template method for processing the extraction result after generation.
	/// </summary>
	protected abstract void ProcessExtraction( ApiDescription extractionResult );

	/// <summary>
	/// Generates services.
	/// </summary>
	private void GenerateServices( ApiDescription extractionResult )
	{

		// Get schemas from the result
		List<PathEntry> schemas = extractionResult.Paths();
		SchemaTypeGenerator dictionaryTypeGenerator = Container.Resolve<SchemaTypeGenerator>();
		// Options that are not GeneratorOptions fall back to a default GeneratorOptions instance,
		// so their settings are not seen by these generators.
		GeneratorOptions generatorOptions = Options as GeneratorOptions ?? new GeneratorOptions();

		// Register DTOs
		Container.Resolve<IModelCollector>().EmitExtractedTypes( Document, schemas );

		// Write the enums
		Container.Resolve<IAngularServiceWriter>().EmitSchemas( Document, schemas, generatorOptions );

		// Generate the alias types
		IServiceMethodBuilder aliasTypeGenerator = Container.Resolve<IServiceMethodBuilder>();
		// AliasTypesFile must exist before GenerateUnionType, which receives it as an argument.
		AliasTypesFile = aliasTypeGenerator.GenerateAliasTypes( Document, schemas );
		ComponentRegistry.SetAliasTypesFile( AliasTypesFile );

		// Generate the dictionary types
		DictionaryTypesFile = dictionaryTypeGenerator.Build( Document, schemas, generatorOptions );

		// Generate the union types
		ITemplateRenderer unionTypeGenerator = Container.Resolve<ITemplateRenderer>();

		// The two type files import each other, and the links are added only when both were
		// produced.
		UnionTypesFile = unionTypeGenerator.GenerateUnionType(
			Document,
			schemas,
			generatorOptions,
			AliasTypesFile );

		// Cross-reference the generated type files
		if ( ( DictionaryTypesFile != null ) && ( UnionTypesFile != null ) )
		{
			UnionTypesFile.Context.Configure( AddDictionaryTypesImport );
			DictionaryTypesFile.Context.Configure( AddUnionTypesImport );
		}

		// Dictionary values may name alias types
		if ( ( DictionaryTypesFile != null ) && ( AliasTypesFile != null ) )
		{
			DictionaryTypesFile.Context.Configure( callback => callback.AddImport( AliasTypesFile ) );
		}

		// Register the dictionary types
		if ( DictionaryTypesFile != null )
		{
			// Dictionary types are written from the registry filled by the Build call above, so
			// this runs only when that call returned a result.
			Container.Resolve<IDictionaryTypeWriter>().RegisterDictionaryTypes( dictionaryTypeGenerator.Registry );
		}

		// Start registered services
		Container.Resolve<IStartable>().Initialize();

		// Resolve the type sanitizer
		Container.Resolve<ITypeSanitizer>();
	}

	/// <summary>
	/// Adds an import of the dictionary types file.
	/// </summary>
	private void AddDictionaryTypesImport( DeclarationWriter callback )
	{

		// Runs when the union types file is configured and adds an import of the dictionary types
		// file.
		callback.AddImport( DictionaryTypesFile );
	}

	/// <summary>
	/// Adds an import of the union types file.
	/// </summary>
	private void AddUnionTypesImport( DeclarationWriter callback )
	{

		// Runs when the dictionary types file is configured and adds an import of the union types
		// file.
		callback.AddImport( UnionTypesFile );
	}
}
