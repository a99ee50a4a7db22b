/*
 * Turns schema path entries into union names and TypeScript-style type expressions for Angular
 * code generation. UnionNameResolver builds a union name by formatting a name through the injected
 * formatter, trimming a trailing OneOf, AnyOf or AllOf, and making sure the name ends in Union;
 * ResolveUnionName caches the result per entry. TypeSchemaBuilder asks its type mapper for a
 * descriptor and writes it as an expression such as Array<$ref0>. It hands that expression and its
 * placeholder bindings to a SchemaDefinition and returns the owner it yields.
 */
using App.Documents;
using App.Reflection.Proxies;
using INameFormatter = Abstractions.INameFormatter;
using TypeDescriptor = Abstractions.TypeDescriptor;
using Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Codegen.Angular
{
	internal class UnionNameResolver : INameSanitizer
	{
		private readonly INameFormatter nameFormatter;

		/// <summary>
		/// Filled only by ResolveUnionName(PathEntry). The first name computed for an entry,
		/// including the UnknownUnion fallback, is returned on every later call for that entry.
		/// </summary>
		private readonly Dictionary<PathEntry, string> unionNames = new Dictionary<PathEntry, string>();

		/// <summary>
		/// StripUnionSuffix checks these in this order and removes only the first match, once.
		/// </summary>
		private static readonly string[] unionSuffixes = new string[] { "OneOf", "AnyOf", "AllOf" };

		private const string UnionSuffix = "Union";

		public UnionNameResolver(INameFormatter formatter)
		{
			nameFormatter = formatter;
		}

		public string ResolveUnionName(PathEntry entry)
		{
			// The entry is used as a dictionary key, so it must not be null.
			if (unionNames.TryGetValue(entry, out var value))
			{
				return value;
			}
			if (!string.IsNullOrEmpty(entry.Name))
			{
				string tagName = nameFormatter.FormatTagName(entry.Name);
				string unionName = nameFormatter.FormatSchemaName(tagName);
				// For example, a formatted "PetOneOf" becomes "Pet" and then "PetUnion", while a
				// formatted "PetUnion" is kept unchanged.
				unionName = StripUnionSuffix(unionName);
				if (!unionName.EndsWith(UnionSuffix))
				{
					unionName += UnionSuffix;
				}
				unionNames[entry] = unionName;
				return unionName;
			}
			// Unnamed entries are named from up to three row descriptions, skipping empty ones.
			// Descriptions that format to "Cat" and "Dog" give "CatOrDogUnion"; if every
			// description is empty the name is just "Union".
			if (entry.UnionInfo?.Rows?.Any() == true)
			{
				string rowsName = string.Join("Or", entry.UnionInfo.Rows
					.Where(row => !string.IsNullOrEmpty(row.Description))
					.Take(3)
					.Select(FormatMemberName)) + UnionSuffix;
				unionNames[entry] = rowsName;
				return rowsName;
			}
			unionNames[entry] = "UnknownUnion";
			return "UnknownUnion";
		}

		/// <summary>
		/// Uses the same naming rule as the named branch of ResolveUnionName, but nothing is
		/// cached, and it returns null instead of a fallback when the entry or its name is missing.
		/// </summary>
		public string GetUnionTypeName(PathEntry entry)
		{
			if (entry == null || string.IsNullOrEmpty(entry.Name))
			{
				return null;
			}
			string tagName = nameFormatter.FormatTagName(entry.Name);
			string unionName = nameFormatter.FormatSchemaName(tagName);
			unionName = StripUnionSuffix(unionName);
			if (!unionName.EndsWith(UnionSuffix))
			{
				return unionName + UnionSuffix;
			}
			return unionName;
		}

		public string ResolveUnionName(string s)
		{
			if (string.IsNullOrEmpty(s))
			{
				return null;
			}
			string tagName = nameFormatter.FormatTagName(s);
			string unionName = nameFormatter.FormatSchemaName(tagName);
			unionName = StripUnionSuffix(unionName);
			if (!unionName.EndsWith(UnionSuffix))
			{
				return unionName + UnionSuffix;
			}
			return unionName;
		}

		/// <summary>
		/// Returns true for names ending in Union or in any of OneOf, AnyOf or AllOf; null or empty
		/// gives false.
		/// </summary>
		public bool IsUnionType(string s)
		{
			if (string.IsNullOrEmpty(s))
			{
				return false;
			}
			if (s.EndsWith(UnionSuffix))
			{
				return true;
			}
			return unionSuffixes.Any(s.EndsWith);
		}

		public string StripUnionSuffix(string s)
		{
			if (string.IsNullOrEmpty(s))
			{
				return s;
			}
			foreach (string suffix in unionSuffixes)
			{
				if (s.EndsWith(suffix))
				{
					return s.Substring(0, s.Length - suffix.Length);
				}
			}
			return s;
		}

		private string FormatMemberName(NamedTypeInfo info)
		{
			return nameFormatter.FormatSchemaName(info.Description);
		}
	}

	internal class TypeSchemaBuilder : IImportBuilder
	{
		private readonly IAngularTypeMapper typeMapper;

		public TypeSchemaBuilder(IAngularTypeMapper mapper)
		{
			if (mapper == null)
			{
				throw new ArgumentNullException(nameof(mapper));
			}
			typeMapper = mapper;
		}

		/// <summary>
		/// Throws on null arguments. When the mapper yields no descriptor, the schema is built from
		/// the bare expression "unknown" with nothing bound.
		/// </summary>
		public IServiceSource BuildSchema(SchemaDefinition definition, PathEntry entry)
		{
			if (definition == null)
			{
				throw new ArgumentNullException(nameof(definition));
			}
			if (entry == null)
			{
				throw new ArgumentNullException(nameof(entry));
			}
			TypeDescriptor descriptor = typeMapper.BuildDescriptor(entry);
			if (descriptor == null)
			{
				return BuildNamedSchema(definition, "unknown");
			}
			return BuildSchema(definition, descriptor);
		}

		public IServiceSource BuildSchema(SchemaDefinition definition, TypeDescriptor descriptor)
		{
			if (definition == null)
			{
				throw new ArgumentNullException(nameof(definition));
			}
			if (descriptor == null)
			{
				throw new ArgumentNullException(nameof(descriptor));
			}
			// Maps each placeholder name to the value it stands for. WriteTypeExpression fills it,
			// and the writer callback binds each entry.
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			string expression = WriteTypeExpression(descriptor, dictionary);
			definition.Build(delegate(SchemaNodeVisitor visitor)
			{
				visitor.Configure(expression, delegate(ExpressionWriter writer)
				{
					foreach (KeyValuePair<string, object> item in dictionary)
					{
						// Each value is bound through the overload that matches its runtime type;
						// a value of any other type is left unbound.
						if (item.Value is IMetadataBag bag)
						{
							writer.Bind(item.Key, bag);
						}
						else if (item.Value is Type clrType)
						{
							writer.Bind(item.Key, clrType);
						}
						else if (item.Value is string value)
						{
							writer.Bind(item.Key, value);
						}
						else if (item.Value is IServiceSource service)
						{
							writer.Bind(item.Key, service);
						}
					}
				});
			}, out var owner);
			return owner;
		}

		private string WriteTypeExpression(TypeDescriptor descriptor, Dictionary<string, object> dictionary)
		{
			if (descriptor == null)
			{
				return "unknown";
			}
			switch (descriptor.Kind)
			{
			case ContentKind.Reference:
			{
				// Placeholders are numbered by the dictionary's current size, so each insertion
				// gets a fresh key. An array of a reference becomes "Array<$ref0>", with $ref0
				// bound to the referenced descriptor.
				string placeholder = $"$ref{dictionary.Count}";
				dictionary[placeholder] = descriptor.Descriptor;
				return placeholder;
			}
			case ContentKind.ClrType:
			{
				string placeholder = $"$ref{dictionary.Count}";
				dictionary[placeholder] = descriptor.ClrType;
				return placeholder;
			}
			case ContentKind.Array:
			{
				if (descriptor.ElementType != null)
				{
					string elementType = WriteTypeExpression(descriptor.ElementType, dictionary);
					return "Array<" + elementType + ">";
				}
				// An array without an element type still gets a placeholder, bound to
				// typeof(object), giving for example "Array<$unknown0>".
				string placeholder = $"$unknown{dictionary.Count}";
				dictionary[placeholder] = typeof(object);
				return "Array<" + placeholder + ">";
			}
			case ContentKind.Record:
				if (descriptor.ValueType != null)
				{
					string valueType = WriteTypeExpression(descriptor.ValueType, dictionary);
					return "Record<string, " + valueType + ">";
				}
				return "Record<string, unknown>";
			// Primitive names are inserted verbatim, so a Record of "number" gives "Record<string,
			// number>". Kinds not listed fall back to "unknown".
			case ContentKind.Primitive:
				return descriptor.Name;
			default:
				return "unknown";
			}
		}

		private IServiceSource BuildNamedSchema(SchemaDefinition definition, string name)
		{
			definition.Build(delegate(SchemaNodeVisitor visitor)
			{
				visitor.Configure(name, delegate
				{
				});
			}, out var owner);
			return owner;
		}
	}
}
