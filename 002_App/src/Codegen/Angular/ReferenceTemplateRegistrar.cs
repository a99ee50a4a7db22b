using System;
using Abstractions;
using App.Reflection.Proxies;
using Codegen.Core;

namespace Codegen.Angular;

/// <summary>
/// Angular-specific type reference service that delegates to new templates.
/// </summary>
internal class ReferenceTemplateRegistrar : IPropertyFilter
{
	/// <summary>
	/// The union types file.
	/// </summary>
	private readonly IResolverSource? unionTypesFile;

	/// <summary>
	/// The alias types file.
	/// </summary>
	private readonly IResolverSource? aliasTypesFile;

	/// <summary>
	/// The dictionary types file.
	/// </summary>
	private readonly IResolverSource? dictionaryTypesFile;

	/// <summary>
	/// Template reference service instance.
	/// </summary>
	private readonly ICommentWriter templateReferenceService;

	/// <summary>
	/// Schema registration service instance.
	/// </summary>
	private readonly SchemaTypeGenerator dictionaryArrayRegistrationService;

	/// <summary>
	/// Initializes a new instance of the <see cref="ReferenceTemplateRegistrar"/> class.
	/// </summary>
	public ReferenceTemplateRegistrar( ICommentWriter templateReferenceService, SchemaTypeGenerator dictionaryArrayRegistrationService, IResolverSource? unionTypesFile = null, IResolverSource? aliasTypesFile = null, IResolverSource? dictionaryTypesFile = null )
	{
		// The two services are required; the three import sources are optional and are skipped
		// when null.
		this.templateReferenceService = templateReferenceService ?? throw new ArgumentNullException( nameof( templateReferenceService ) );
		this.dictionaryArrayRegistrationService = dictionaryArrayRegistrationService ?? throw new ArgumentNullException( nameof( dictionaryArrayRegistrationService ) );
		this.unionTypesFile = unionTypesFile;
		this.aliasTypesFile = aliasTypesFile;
		this.dictionaryTypesFile = dictionaryTypesFile;
	}

	/// <summary>
	/// Registers a file reference for Angular.
	/// </summary>
	public void WriteBody( IOperation node, ExpressionWriter context )
	{
		templateReferenceService.CollectOperationTypes( node, context );
	}

	/// <summary>
	/// Checks if a component node is global.
	/// </summary>
	public bool CanWrite( IOperation node )
	{
		// Always true, so no node is treated as local.
		return true; // All components are global for Angular
	}

	/// <summary>
	/// Checks if a service is global.
	/// </summary>
	public bool RequiresCustomBody( IOperation node )
	{
		return true; // All services are global for Angular
	}

	/// <summary>
	/// Extracts additional reference paths.
	/// </summary>
	public void Write( IOperation node, ISourceWriter source )
	{
		// Add references to Angular-specific templates
		if ( unionTypesFile != null )
		{
			source.AddImport( unionTypesFile );
		}

		if ( aliasTypesFile != null )
		{
			source.AddImport( aliasTypesFile );
		}

		if ( dictionaryTypesFile != null )
		{
			source.AddImport( dictionaryTypesFile );
		}
	}
}
