using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

#pragma warning disable

namespace App.Documents
{
	/// <summary>
	/// Every field starts at its default: bools false, strings, references and Tags null.
	/// </summary>
	internal class Section
	{
		#region Section实现

		private string name;

		/// <summary>
		/// IsExpanded and IsCollapsed are stored separately, so both can be true or both false at
		/// once; nothing here keeps them opposite.
		/// </summary>
		private bool isExpanded;

		private bool isCollapsed;

		private bool isReadOnly;

		private string prefix;

		/// <summary>
		/// Defaults to false, so a section is hidden unless a caller sets it.
		/// </summary>
		private bool isVisible;

		private string description;

		/// <summary>
		/// The field shares its name with the setter's implicit value parameter, so the accessors
		/// must write this.value.
		/// </summary>
		private object value;

		private string header;

		private string footer;

		private bool isHighlighted;

		/// <summary>
		/// OnEnter, OnExit and Validator are independent and may each stay null.
		/// </summary>
		private PathEntry onEnter;

		private PathEntry onExit;

		private PathEntry validator;

		private bool isDirty;

		private string comment;

		/// <summary>
		/// Null until assigned; callers must create the list before adding tags.
		/// </summary>
		private List<string> tags;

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

		public bool IsExpanded
		{
			get
			{
				return isExpanded;
			}
			set
			{
				isExpanded = value;
			}
		}

		public bool IsCollapsed
		{
			get
			{
				return isCollapsed;
			}
			set
			{
				isCollapsed = value;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return isReadOnly;
			}
			set
			{
				isReadOnly = value;
			}
		}

		public string Prefix
		{
			get
			{
				return prefix;
			}
			set
			{
				prefix = value;
			}
		}

		public bool IsVisible
		{
			get
			{
				return isVisible;
			}
			set
			{
				isVisible = value;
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

		public object Value
		{
			get
			{
				return this.value;
			}
			set
			{
				this.value = value;
			}
		}

		public string Header
		{
			get
			{
				return header;
			}
			set
			{
				header = value;
			}
		}

		public string Footer
		{
			get
			{
				return footer;
			}
			set
			{
				footer = value;
			}
		}

		public bool IsHighlighted
		{
			get
			{
				return isHighlighted;
			}
			set
			{
				isHighlighted = value;
			}
		}

		public PathEntry OnEnter
		{
			get
			{
				return onEnter;
			}
			set
			{
				onEnter = value;
			}
		}

		public PathEntry OnExit
		{
			get
			{
				return onExit;
			}
			set
			{
				onExit = value;
			}
		}

		public PathEntry Validator
		{
			get
			{
				return validator;
			}
			set
			{
				validator = value;
			}
		}

		public bool IsDirty
		{
			get
			{
				return isDirty;
			}
			set
			{
				isDirty = value;
			}
		}

		public string Comment
		{
			get
			{
				return comment;
			}
			set
			{
				comment = value;
			}
		}

		public List<string> Tags
		{
			get
			{
				return tags;
			}
			set
			{
				tags = value;
			}
		}
		#endregion
	}
}
