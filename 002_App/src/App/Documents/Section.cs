using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

#pragma warning disable

namespace App.Documents
{
	/// <summary>
	/// One property of an object schema. Every field starts at its default: bools false, strings,
	/// references and GenericArgumentIds null.
	/// </summary>
	internal class Section
	{
		#region Section实现

		private string name;

		/// <summary>
		/// IsRequired and IsNullable are stored separately, so a property can be both or neither.
		/// </summary>
		private bool isRequired;

		private bool isNullable;

		private bool isArray;

		private string itemTypeName;

		/// <summary>
		/// Defaults to false, so a property is not a dictionary unless a caller sets it.
		/// </summary>
		private bool isDictionary;

		private string dictionaryValueTypeName;

		private object defaultValue;

		private string description;

		private string format;

		private bool isExpandable;

		/// <summary>
		/// ResolvedType, ItemType and DictionaryValueType are independent and may each stay null.
		/// </summary>
		private PathEntry resolvedType;

		private PathEntry itemType;

		private PathEntry dictionaryValueType;

		private bool isGenericReference;

		private string genericTypeId;

		/// <summary>
		/// Null until assigned; callers must create the list before adding ids.
		/// </summary>
		private List<string> genericArgumentIds;

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		public bool IsRequired
		{
			get
			{
				return isRequired;
			}
			set
			{
				isRequired = value;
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

		public bool IsArray
		{
			get
			{
				return isArray;
			}
			set
			{
				isArray = value;
			}
		}

		public string ItemTypeName
		{
			get
			{
				return itemTypeName;
			}
			set
			{
				itemTypeName = value;
			}
		}

		public bool IsDictionary
		{
			get
			{
				return isDictionary;
			}
			set
			{
				isDictionary = value;
			}
		}

		public string DictionaryValueTypeName
		{
			get
			{
				return dictionaryValueTypeName;
			}
			set
			{
				dictionaryValueTypeName = value;
			}
		}

		public object DefaultValue
		{
			get
			{
				return this.defaultValue;
			}
			set
			{
				this.defaultValue = value;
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

		public string Format
		{
			get
			{
				return format;
			}
			set
			{
				format = value;
			}
		}

		public bool IsExpandable
		{
			get
			{
				return isExpandable;
			}
			set
			{
				isExpandable = value;
			}
		}

		public PathEntry ResolvedType
		{
			get
			{
				return resolvedType;
			}
			set
			{
				resolvedType = value;
			}
		}

		public PathEntry ItemType
		{
			get
			{
				return itemType;
			}
			set
			{
				itemType = value;
			}
		}

		public PathEntry DictionaryValueType
		{
			get
			{
				return dictionaryValueType;
			}
			set
			{
				dictionaryValueType = value;
			}
		}

		public bool IsGenericReference
		{
			get
			{
				return isGenericReference;
			}
			set
			{
				isGenericReference = value;
			}
		}

		public string GenericTypeId
		{
			get
			{
				return genericTypeId;
			}
			set
			{
				genericTypeId = value;
			}
		}

		public List<string> GenericArgumentIds
		{
			get
			{
				return genericArgumentIds;
			}
			set
			{
				genericArgumentIds = value;
			}
		}
		#endregion
	}
}
