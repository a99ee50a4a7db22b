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

	protected IResolverSource? ModelTypes { get; private set; }

	protected IResolverSource? ServiceTypes { get; private set; }

	protected IResolverSource? OperationTypes { get; private set; }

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
		SchemaTypeGenerator schemaRegistrationService = Container.Resolve<SchemaTypeGenerator>();
		// Options that are not GeneratorOptions fall back to a default GeneratorOptions instance,
		// so their settings are not seen by these generators.
		GeneratorOptions serviceGenerationContext = Options as GeneratorOptions ?? new GeneratorOptions();

		// Register DTOs
		Container.Resolve<IModelCollector>().EmitExtractedTypes( Document, schemas );

		// Register hierarchy
		Container.Resolve<IAngularServiceWriter>().EmitSchemas( Document, schemas, serviceGenerationContext );

		// Register model index
		IServiceMethodBuilder modelIndexRegistrationService = Container.Resolve<IServiceMethodBuilder>();
		// ServiceTypes must exist before GenerateUnionType, which receives it as an argument.
		ServiceTypes = modelIndexRegistrationService.GenerateAliasTypes( Document, schemas );
		ComponentRegistry.AddIndex( ServiceTypes );

		// Register service index
		OperationTypes = schemaRegistrationService.Build( Document, schemas, serviceGenerationContext );

		// Register Angular component templates
		ITemplateRenderer componentRegistrationService = Container.Resolve<ITemplateRenderer>();

		// The two type files import each other, and the links are added only when both were
		// produced.
		ModelTypes = componentRegistrationService.GenerateUnionType(
			Document,
			schemas,
			serviceGenerationContext,
			ServiceTypes );

		// Cross-reference the generated type files
		if ( ( OperationTypes != null ) && ( ModelTypes != null ) )
		{
			(( IGenericBuilder<DeclarationSet>)ModelTypes.Context).Configure( AddOperationTypesImport );
			(( IGenericBuilder<DeclarationSet>)OperationTypes.Context).Configure( AddModelTypesImport );
		}

		// Dictionary values may name alias types
		if ( ( OperationTypes != null ) && ( ServiceTypes != null ) )
		{
			(( IGenericBuilder<DeclarationSet>)OperationTypes.Context).Configure( callback => callback.AddImport( ServiceTypes ) );
		}

		// Register the dictionary types
		if ( OperationTypes != null )
		{
			// Dictionary types are written from the registry filled by the Build call above, so
			// this runs only when that call returned a result.
			Container.Resolve<IDictionaryTypeWriter>().RegisterDictionaryTypes( schemaRegistrationService.Registry );
		}

		// Start registered services
		Container.Resolve<IStartable>().Initialize();

		// Resolve the type sanitizer
		Container.Resolve<ITypeSanitizer>();
	}

	/// <summary>
	/// Registers small extra component.
	/// </summary>
	private void AddOperationTypesImport( DeclarationWriter callback )
	{

		// Runs when the model types file is configured and adds an import of the operation types
		// file.
		callback.AddImport( OperationTypes );
	}

	/// <summary>
	/// Registers small extra component.
	/// </summary>
	private void AddModelTypesImport( DeclarationWriter callback )
	{

		// Runs when the operation types file is configured and adds an import of the model types
		// file.
		callback.AddImport( ModelTypes );
	}
}
