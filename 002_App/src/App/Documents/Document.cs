/*
 * Holds the data of an object schema: its properties keyed by name, the required names, limits on
 * the property count, additional-property rules, a default, a discriminator, base types and notes.
 * Sections, Keys and Aliases start as empty collections, while Notes stays null until set.
 * Properties, Required and BaseTypes share backing fields with Sections, Keys and Aliases, so a
 * write through one name is seen through the other. No member checks its input.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

#pragma warning disable

namespace App.Documents
{
	internal class Document
	{
		#region Document实现

		/// <summary>
		/// Keyed by property name, so two sections with the same name cannot coexist; the setter
		/// may replace the dictionary with null.
		/// </summary>
		private Dictionary<string, Section> sections = new Dictionary<string, Section>();

		private List<string> keys = new List<string>();

		/// <summary>
		/// Null means the schema says nothing about additional properties, which is distinct from
		/// an explicit false.
		/// </summary>
		private bool? additionalPropertiesAllowed;

		private string additionalPropertiesType;

		/// <summary>
		/// Nothing here checks MinProperties against MaxProperties or against the number of
		/// Sections.
		/// </summary>
		private int? minProperties;

		private int? maxProperties;

		private object defaultValue;

		private bool isNullable;

		private DiscriminatorDefinition discriminator;

		private List<string> aliases = new List<string>();

		private string description;

		public Dictionary<string, Section> Sections
		{
			get
			{
				return sections;
			}
			set
			{
				sections = value;
			}
		}

		public List<string> Keys
		{
			get
			{
				return keys;
			}
			set
			{
				keys = value;
			}
		}

		public bool? AdditionalPropertiesAllowed
		{
			get
			{
				return additionalPropertiesAllowed;
			}
			set
			{
				additionalPropertiesAllowed = value;
			}
		}

		public string AdditionalPropertiesType
		{
			get
			{
				return additionalPropertiesType;
			}
			set
			{
				additionalPropertiesType = value;
			}
		}

		public int? MinProperties
		{
			get
			{
				return minProperties;
			}
			set
			{
				minProperties = value;
			}
		}

		public int? MaxProperties
		{
			get
			{
				return maxProperties;
			}
			set
			{
				maxProperties = value;
			}
		}

		public object DefaultValue
		{
			get
			{
				return defaultValue;
			}
			set
			{
				defaultValue = value;
			}
		}

		public bool IsNullable
		{
			get
			{
				return isNullable;
			}
			set
			{
				isNullable = value;
			}
		}

		public DiscriminatorDefinition Discriminator
		{
			get
			{
				return discriminator;
			}
			set
			{
				discriminator = value;
			}
		}

		public List<string> Aliases
		{
			get
			{
				return aliases;
			}
			set
			{
				aliases = value;
			}
		}

		public string Description
		{
			get
			{
				return description;
			}
			set
			{
				description = value;
			}
		}

		/// <summary>
		/// Unlike the other lists, this one starts null, so callers must create it before adding
		/// notes.
		/// </summary>
		private List<string> notes;

		public List<string> Notes
		{
			get
			{
				return notes;
			}
			set
			{
				notes = value;
			}
		}

		/// <summary>
		/// Properties, Required and BaseTypes are the names the writers read Sections, Keys and
		/// Aliases by; each reads and sets the same value.
		/// </summary>
		public Dictionary<string, Section> Properties
		{
			get
			{
				return sections;
			}
			set
			{
				sections = value;
			}
		}

		public List<string> Required
		{
			get
			{
				return keys;
			}
			set
			{
				keys = value;
			}
		}

		public List<string> BaseTypes
		{
			get
			{
				return aliases;
			}
			set
			{
				aliases = value;
			}
		}
		#endregion
	}
}
