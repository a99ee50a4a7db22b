/*
 * Holds the pieces gathered for one extracted value: a schema path entry plus a binding, selector,
 * argument, resolver, CLR type and explicit name, each set and read through plain accessors. The
 * derived members all read through Source. ResolvedName and SourceLabel fall back to empty
 * strings, and each kind check compares Source.Info with one SchemaKind.
 */
using System;
using System.Collections.Generic;
using App.Documents;
using App.Reflection.Proxies;

namespace Abstractions
{
	internal class ExtractedValue
	{
		private PathEntry source;

		private IMetadataBag binding;

		private ExtractionSelector selection;

		private IResolverSource argument;

		private Builders.Properties.SchemaDefinition resolver;

		private Type clrType;

		private string name;

		public PathEntry Source
		{
			get
			{
				return source;
			}
			set
			{
				source = value;
			}
		}

		public IMetadataBag GetBinding()
		{
			return binding;
		}

		public void SetBinding(IMetadataBag value)
		{
			binding = value;
		}

		public ExtractionSelector GetSelection()
		{
			return selection;
		}

		public void SetSelection(ExtractionSelector value)
		{
			selection = value;
		}

		public IResolverSource GetArgument()
		{
			return argument;
		}

		public void SetArgument(IResolverSource value)
		{
			argument = value;
		}

		public Builders.Properties.SchemaDefinition GetResolver()
		{
			return resolver;
		}

		public void SetResolver(Builders.Properties.SchemaDefinition value)
		{
			resolver = value;
		}

		public Type GetClrType()
		{
			return clrType;
		}

		public void SetClrType(Type value)
		{
			clrType = value;
		}

		public string GetName()
		{
			return name;
		}

		public void SetName(string value)
		{
			name = value;
		}

		/// <summary>
		/// Only a null name falls through, so an explicit empty name is returned as is. With no
		/// name and Source.Name "pet" the result is "pet", and with neither it is "".
		/// </summary>
		public string ResolvedName
		{
			get
			{
				return GetName() ?? Source?.Name ?? string.Empty;
			}
		}

		public string SourceLabel
		{
			get
			{
				return Source?.FullReference ?? string.Empty;
			}
		}

		public SchemaKind GetKind()
		{
			// With no source the kind is Unknown, so every kind check below returns false.
			return Source?.Info ?? SchemaKind.Unknown;
		}

		/// <summary>
		/// Each Is* method reads the kind afresh through GetKind, so replacing Source changes every
		/// answer.
		/// </summary>
		public bool IsPrimitive()
		{
			return GetKind() == SchemaKind.Primitive;
		}

		public bool IsEnum()
		{
			return GetKind() == SchemaKind.Enum;
		}

		public bool IsUnion()
		{
			return GetKind() == SchemaKind.Union;
		}

		public bool IsDictionary()
		{
			return GetKind() == SchemaKind.Dictionary;
		}

		public bool IsReference()
		{
			return GetKind() == SchemaKind.Reference;
		}

		public bool IsArray()
		{
			return GetKind() == SchemaKind.Array;
		}

		public bool IsObject()
		{
			return GetKind() == SchemaKind.Object;
		}
	}
}
