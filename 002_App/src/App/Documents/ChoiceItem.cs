using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;

#pragma warning disable

namespace App.Documents
{
	/// <summary>
	/// Holds one selectable entry; nothing stops several items in a set from having IsDefault true.
	/// </summary>
	internal class ChoiceItem
	{
		#region ChoiceItem实现

		private string code;

		/// <summary>
		/// Whatever TypeFlags holds, an unset Group keeps that type's default value.
		/// </summary>
		private TypeFlags group;

		private string label;

		/// <summary>
		/// Defaults to false, so a new item is disabled until a caller sets it.
		/// </summary>
		private bool isEnabled;

		private string hint;

		private bool isDefault;

		/// <summary>
		/// Null until assigned, so an item may have no handler.
		/// </summary>
		private PathEntry handler;

		public string Code
		{
			get
			{
				return code;
			}
			set
			{
				code = value;
			}
		}

		public TypeFlags Group
		{
			get
			{
				return group;
			}
			set
			{
				group = value;
			}
		}

		public string Label
		{
			get
			{
				return label;
			}
			set
			{
				label = value;
			}
		}

		public bool IsEnabled
		{
			get
			{
				return isEnabled;
			}
			set
			{
				isEnabled = value;
			}
		}

		public string Hint
		{
			get
			{
				return hint;
			}
			set
			{
				hint = value;
			}
		}

		public bool IsDefault
		{
			get
			{
				return isDefault;
			}
			set
			{
				isDefault = value;
			}
		}

		public PathEntry Handler
		{
			get
			{
				return handler;
			}
			set
			{
				handler = value;
			}
		}

		/// <summary>
		/// The reference path, which the reference readers use under this name; the same value as
		/// Code.
		/// </summary>
		public string ReferenceString
		{
			get
			{
				return code;
			}
			set
			{
				code = value;
			}
		}
		#endregion
	}
}
