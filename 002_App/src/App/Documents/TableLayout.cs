using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

#pragma warning disable

namespace App.Documents
{
	/// <summary>
	/// Columns, Rows and Rules start empty, but a setter may replace any of them with null.
	/// </summary>
	internal class TableLayout
	{
		#region TableLayout实现

		/// <summary>
		/// Columns and Rows are separate lists, and nothing here ties their counts together.
		/// </summary>
		private List<string> columns = new List<string>();

		private List<NamedTypeInfo> rows = new List<NamedTypeInfo>();

		private List<PathEntry> rules = new List<PathEntry>();

		/// <summary>
		/// A nullable reference left null when no heading is given.
		/// </summary>
		private CompositionKind heading;

		private bool isLocked;

		private string title;

		/// <summary>
		/// Untyped slot; code reading it must cast to whatever type the writer stored.
		/// </summary>
		private object extra;

		private DiscriminatorDefinition binding;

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

		public List<PathEntry> Rules
		{
			get
			{
				return rules;
			}
			set
			{
				rules = value;
			}
		}

		public CompositionKind Heading
		{
			get
			{
				return heading;
			}
			set
			{
				heading = value;
			}
		}

		public bool IsLocked
		{
			get
			{
				return isLocked;
			}
			set
			{
				isLocked = value;
			}
		}

		public string Title
		{
			get
			{
				return title;
			}
			set
			{
				title = value;
			}
		}

		public object Extra
		{
			get
			{
				return extra;
			}
			set
			{
				extra = value;
			}
		}

		public DiscriminatorDefinition Binding
		{
			get
			{
				return binding;
			}
			set
			{
				binding = value;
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
