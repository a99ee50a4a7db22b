/*
 * A plain property bag in which every field starts at its type's default. FreeFormKind holds the
 * ServiceKind default value, the flags are false, and the reference fields, Examples included, are
 * null until a caller sets them. Each property is read and set on its own, with no link between
 * them.
 */
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

#pragma warning disable

namespace App.Documents
{
	/// <summary>
	/// The free-form info of a schema: its kind, nullability, default, description, title and
	/// examples.
	/// </summary>
	internal class TreeNode
	{
		#region TreeNode实现

		private ServiceKind freeFormKind;

		private bool isNullable;

		private object defaultValue;

		private string description;

		private string title;

		/// <summary>
		/// Null until assigned, so callers must create the list before adding examples.
		/// </summary>
		private List<object> examples;

		public ServiceKind FreeFormKind
		{
			get
			{
				return freeFormKind;
			}
			set
			{
				freeFormKind = value;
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

		public List<object> Examples
		{
			get
			{
				return examples;
			}
			set
			{
				examples = value;
			}
		}

		/// <summary>
		/// Defaults to false and is stored apart from DefaultValue; setting one leaves the other
		/// unchanged.
		/// </summary>
		private bool useDirectValue;

		public bool UseDirectValue
		{
			get
			{
				return useDirectValue;
			}
			set
			{
				useDirectValue = value;
			}
		}
		#endregion
	}
}
