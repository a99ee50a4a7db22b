using System.Collections.Generic;
using App.Reflection.Proxies;

namespace Codegen.Angular;

/// <summary>
/// Metadata describing a reference to a named type.
/// </summary>
internal class TypeReferenceMetadata : IMetadataBag
{
	/// <summary>
	/// Name of the referenced type.
	/// </summary>
	public string Name { get; }

	/// <summary>
	/// Source that holds the referenced type.
	/// </summary>
	public IResolverSource Schema { get; }

	/// <summary>
	/// Additional metadata values.
	/// </summary>
	public IDictionary<string, object> Extensions { get; set; }

	/// <summary>
	/// Initializes a new instance of the <see cref="TypeReferenceMetadata"/> class.
	/// </summary>
	public TypeReferenceMetadata( string name, IResolverSource schema )
	{
		// The extension entries repeat the name and mark the bag as a type reference for code that
		// reads only Extensions.
		Name = name;
		Schema = schema;
		Extensions = new Dictionary<string, object>
		{
			["IsTypeReference"] = true,
			["TypeName"] = name
		};
	}
}
