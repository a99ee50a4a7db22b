using System;
using System.Text.RegularExpressions;
using App.Documents;

namespace Abstractions;

/// <summary>
/// Helpers for <see cref="PathEntry"/> type to simplify common operations.
/// </summary>
internal static class SchemaTypeMapper
{
	/// <summary>
	/// Checks a type name if it is a primitive type.
	/// </summary>
	/// <param name="typeName">Type name to check.</param>
	/// <returns>True if type name is one of primitive types.</returns>
	public static bool IsPrimitiveTypeName( string? typeName )
	{
		// A null name is treated as empty and so is not primitive.
		return ( typeName ?? string.Empty ) switch
		{
			"string" => true,
			"number" => true,
			"integer" => true,
			"boolean" => true,
			"null" => true,
			"any" => true,
			"object" => true,
			_ => false
		};
	}

	/// <summary>
	/// Determines if a schema is an auto-generated response wrapper.
	/// Response wrappers have titles that end with numbers (like Response200, Response201) and are
	/// created from inline OpenAPI response definitions without a $ref.
	/// </summary>
	public static bool IsResponseBodySchema( PathEntry schema )
	{
		// Check if it's a response wrapper schema by looking at the title pattern
		if ( schema.FullReference.Contains( "/responses/" ) &&
			 schema.FullReference.Contains( "/content/" ) &&
			 schema.FullReference.Contains( "/schema" ) )
		{
			string title = schema.Name;
			if ( Regex.IsMatch( title, @"Response\d{3}$" ) )
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Gets the System.Type for a given schema type string.
	/// </summary>
	/// <param name="schemaType">The schema type string (e.g., "string", "integer", "boolean", "number", "object", "array").</param>
	/// <returns>The corresponding System.Type.</returns>
	public static Type GetClrTypeForName( string? schemaType )
	{
		if ( string.IsNullOrEmpty( schemaType ) )
		{
			return typeof(object); // Default for unknown types
		}

		return schemaType.ToLowerInvariant() switch
		{
			"string" => typeof(string),
			"number" => typeof(double), // Default to double for numbers
			"integer" => typeof(int),
			"boolean" => typeof(bool),
			"bool" => typeof(bool),
			"array" => typeof(Array),
			"object" => typeof(object),
			"any" => typeof(object),
			"unknown" => typeof(object),
			"void" => typeof(void),
			"null" => typeof(object),
			_ => typeof(object) // Default for unknown types
		};
	}

	/// <summary>
	/// Gets the System.Type for a schema based on its type and structure.
	/// </summary>
	/// <param name="schema">The schema to analyze.</param>
	/// <returns>The corresponding System.Type.</returns>
	public static Type GetClrTypeForSchema( PathEntry? schema )
	{
		if ( schema == null )
		{
			return typeof(object);
		}

		switch ( schema.Info )
		{
			case SchemaKind.Primitive:
				// A primitive with no PrimitiveInfo resolves to object rather than to its named type.
				return schema.PrimitiveInfo != null ? GetClrTypeForName( schema.Name ) : typeof(object);
			case SchemaKind.Array:
				return typeof(Array);
			case SchemaKind.Union:
				return typeof(object);
			case SchemaKind.Any:
				return typeof(object);
			default:
				return typeof(object);
		}
	}

	/// <summary>
	/// Checks if a string represents a known system type.
	/// </summary>
	/// <param name="typeName">The type name to check.</param>
	/// <returns>True if the type is a known system type; otherwise, false.</returns>
	public static bool IsKnownSchemaType( string? typeName )
	{
		if ( string.IsNullOrEmpty( typeName ) )
		{
			return false;
		}

		return typeName.ToLowerInvariant() switch
		{
			"string" => true,
			"number" => true,
			"integer" => true,
			"boolean" => true,
			"bool" => true,
			"object" => true,
			"any" => true,
			"unknown" => true,
			"void" => true,
			"null" => true,
			"never" => true,
			_ => false
		};
	}
}
