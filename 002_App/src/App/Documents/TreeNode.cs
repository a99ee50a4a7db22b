using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

#pragma warning disable

namespace App.Documents
{
	/// <summary>
	/// Parent is a ServiceKind value rather than a link to another TreeNode, so the parent cannot
	/// be reached from a node.
	/// </summary>
	internal class TreeNode
	{
		#region TreeNode实现

		private ServiceKind parent;

		private bool isSelected;

		private object data;

		private string text;

		private string url;

		/// <summary>
		/// Typed as object and null until assigned; entries are not required to be TreeNode
		/// instances.
		/// </summary>
		private List<object> children;

		public ServiceKind Parent
		{
			get
			{
				return parent;
			}
			set
			{
				parent = value;
			}
		}

		public bool IsSelected
		{
			get
			{
				return isSelected;
			}
			set
			{
				isSelected = value;
			}
		}

		public object Data
		{
			get
			{
				return data;
			}
			set
			{
				data = value;
			}
		}

		public string Text
		{
			get
			{
				return text;
			}
			set
			{
				text = value;
			}
		}

		public string Url
		{
			get
			{
				return url;
			}
			set
			{
				url = value;
			}
		}

		public List<object> Children
		{
			get
			{
				return children;
			}
			set
			{
				children = value;
			}
		}

		/// <summary>
		/// Defaults to false, so a new node starts collapsed and unselected.
		/// </summary>
		private bool isExpanded;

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
		#endregion
	}
}
