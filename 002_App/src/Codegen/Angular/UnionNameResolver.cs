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
	/// <summary>
	/// Turns API description entries into union type names, always ending in "Union", and caches
	/// the name per entry.
	/// </summary>
	internal class UnionNameResolver : INameSanitizer
	{
		private readonly INameFormatter nameFormatter;

		private readonly Dictionary<PathEntry, string> unionNames = new Dictionary<PathEntry, string>();

		private static readonly string[] unionSuffixes = new string[] { "OneOf", "AnyOf", "AllOf" };

		private const string UnionSuffix = "Union";

		public UnionNameResolver(INameFormatter formatter)
		{
			nameFormatter = formatter;
		}

		/// <summary>
		/// The result is cached per entry, so a later change to the entry's name or rows does not
		/// change the returned name.
		/// </summary>
		public string ResolveUnionName(PathEntry entry)
		{
			if (unionNames.TryGetValue(entry, out var value))
			{
				return value;
			}
			string text;
			if (!string.IsNullOrEmpty(entry.Name))
			{
				string text2 = nameFormatter.FormatTagName(entry.Name);
				string text3 = nameFormatter.FormatSchemaName(text2);
				// Stripping first keeps "PetOneOf" from becoming "PetOneOfUnion"; it gives
				// "PetUnion".
				text3 = StripUnionSuffix(text3);
				if (!text3.EndsWith("Union"))
				{
					text3 += "Union";
				}
				unionNames[entry] = text3;
				return text3;
			}
			// With no name, the union is named from up to three described rows joined by "Or",
			// e.g. "CatOrDogUnion"; rows without a description are skipped.
			if (entry.UnionInfo?.Rows?.Any() == true)
			{
				string text4 = string.Join("Or", entry.UnionInfo.Rows
					.Where(row => !string.IsNullOrEmpty(row.Description))
					.Take(3)
					.Select(FormatMemberName)) + "Union";
				unionNames[entry] = text4;
				return text4;
			}
			// Every unnamed entry without rows shares this name, so distinct unions can collide
			// here.
			text = "UnknownUnion";
			unionNames[entry] = text;
			return text;
		}

		/// <summary>
		/// Same naming as ResolveUnionName but uncached, and returns null instead of a fallback
		/// name when there is no name.
		/// </summary>
		public string GetUnionTypeName(PathEntry entry)
		{
			if (entry == null || string.IsNullOrEmpty(entry.Name))
			{
				return null;
			}
			string text = nameFormatter.FormatTagName(entry.Name);
			string text2 = nameFormatter.FormatSchemaName(text);
			text2 = StripUnionSuffix(text2);
			if (!text2.EndsWith("Union"))
			{
				return text2 + "Union";
			}
			return text2;
		}

		public string ResolveUnionName(string s)
		{
			if (string.IsNullOrEmpty(s))
			{
				return null;
			}
			string text = nameFormatter.FormatTagName(s);
			string text2 = nameFormatter.FormatSchemaName(text);
			text2 = StripUnionSuffix(text2);
			if (!text2.EndsWith("Union"))
			{
				return text2 + "Union";
			}
			return text2;
		}

		public bool IsUnionType(string s)
		{
			if (string.IsNullOrEmpty(s))
			{
				return false;
			}
			if (s.EndsWith("Union"))
			{
				return true;
			}
			// Names ending in a composition suffix count as unions even before the suffix is
			// stripped.
			return unionSuffixes.Any(s.EndsWith);
		}

		/// <summary>
		/// Removes only the first matching suffix and only once, e.g. "AOneOfAllOf" becomes
		/// "AOneOf".
		/// </summary>
		public string StripUnionSuffix(string s)
		{
			if (string.IsNullOrEmpty(s))
			{
				return s;
			}
			string[] array = unionSuffixes;
			foreach (string text in array)
			{
				if (s.EndsWith(text))
				{
					return s.Substring(0, s.Length - text.Length);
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
				throw new ArgumentNullException("memberResolver");
			}
			typeMapper = mapper;
		}

		public IServiceSource BuildSchema(SchemaDefinition definition, PathEntry entry)
		{
			if (definition == null)
			{
				throw new ArgumentNullException("definition");
			}
			if (entry == null)
			{
				throw new ArgumentNullException("extractedType");
			}
			// A null descriptor from the mapper gives the plain "unknown" expression instead of an
			// error.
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
				throw new ArgumentNullException("definition");
			}
			if (descriptor == null)
			{
				throw new ArgumentNullException("memberData");
			}
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			string text = WriteTypeExpression(descriptor, dictionary);
			definition.Build(delegate(SchemaNodeVisitor visitor)
			{
				visitor.Configure(text, delegate(ExpressionWriter writer)
				{
					// Values of any type other than the four matched here are skipped without
					// being bound.
					foreach (KeyValuePair<string, object> item in dictionary)
					{
						if (item.Value is IMetadataBag i)
						{
							writer.Bind(item.Key, i);
						}
						else if (item.Value is Type i2)
						{
							writer.Bind(item.Key, i2);
						}
						else if (item.Value is string i3)
						{
							writer.Bind(item.Key, i3);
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

		/// <summary>
		/// Builds a type expression string; references and CLR types become "$refN" placeholders
		/// whose values are stored in the dictionary under the same key.
		/// </summary>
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
				// N is the dictionary size at this point, so keys stay unique as long as entries
				// are only ever added, e.g. a first reference gets "$ref0" and the next "$ref1".
				string text = $"$ref{dictionary.Count}";
				dictionary[text] = descriptor.Descriptor;
				return text;
			}
			case ContentKind.ClrType:
			{
				string text2 = $"$ref{dictionary.Count}";
				dictionary[text2] = descriptor.ClrType;
				return text2;
			}
			case ContentKind.Array:
			{
				if (descriptor.ElementType != null)
				{
					string text4 = WriteTypeExpression(descriptor.ElementType, dictionary);
					return "Array<" + text4 + ">";
				}
				// An array without an element type still binds a placeholder to object, e.g.
				// "Array<$unknown0>", and uses up one index.
				string text5 = $"$unknown{dictionary.Count}";
				dictionary[text5] = typeof(object);
				return "Array<" + text5 + ">";
			}
			case ContentKind.Record:
				if (descriptor.ValueType != null)
				{
					string text3 = WriteTypeExpression(descriptor.ValueType, dictionary);
					return "Record<string, " + text3 + ">";
				}
				return "Record<string, unknown>";
			// Primitive names are written as given, with no binding.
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
