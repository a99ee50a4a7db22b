using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

#pragma warning disable

namespace App.Documents
{
	/// <summary>
	/// The union info of a schema. Columns, Rows and MemberTypes start empty, but a setter may replace any of them with null.
	/// </summary>
	internal class TableLayout
	{
		#region TableLayout实现

		/// <summary>
		/// Columns and Rows are separate lists, and nothing here ties their counts together.
		/// </summary>
		private List<string> columns = new List<string>();

		private List<NamedTypeInfo> rows = new List<NamedTypeInfo>();

		private List<PathEntry> memberTypes = new List<PathEntry>();

		private CompositionKind compositionKind;

		private bool isNullable;

		private string description;

		/// <summary>
		/// Untyped slot; code reading it must cast to whatever type the writer stored.
		/// </summary>
		private object defaultValue;

		private DiscriminatorDefinition discriminator;

		public List<string> Columns
		{
			get
			{
				return columns;
			}
			set
			{
				columns = value;
			}
		}

		public List<NamedTypeInfo> Rows
		{
			get
			{
				return rows;
			}
			set
			{
				rows = value;
			}
		}

		public List<PathEntry> MemberTypes
		{
			get
			{
				return memberTypes;
			}
			set
			{
				memberTypes = value;
			}
		}

		public CompositionKind CompositionKind
		{
			get
			{
				return compositionKind;
			}
			set
			{
				compositionKind = value;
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

		/// <summary>
		/// TypeNames and NamedTypes are the names the union readers use for Columns and Rows;
		/// each reads and sets the same list.
		/// </summary>
		public List<string> TypeNames
		{
			get
			{
				return columns;
			}
			set
			{
				columns = value;
			}
		}

		public List<NamedTypeInfo> NamedTypes
		{
			get
			{
				return rows;
			}
			set
			{
				rows = value;
			}
		}
		#endregion
	}
}
