using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Runtime.CompilerServices;

#pragma warning disable

namespace App.Documents
{
	/// <summary>
	/// Holds one rule's settings; nothing here checks that MinLength is at most MaxLength or that
	/// lengths are non-negative.
	/// </summary>
	internal class ValidationRule
	{
		#region ValidationRule实现

		private string name;

		private bool isVisible;

		/// <summary>
		/// Null means no lower limit was given, which differs from a limit of 0.
		/// </summary>
		private int? minLength;

		private int? maxLength;

		private bool? isOptional;

		private object defaultValue;

		/// <summary>
		/// Stays null until assigned; code reading it must allow for a rule with no condition.
		/// </summary>
		private PathEntry condition;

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

		public int? MinLength
		{
			get
			{
				return minLength;
			}
			set
			{
				minLength = value;
			}
		}

		public int? MaxLength
		{
			get
			{
				return maxLength;
			}
			set
			{
				maxLength = value;
			}
		}

		public bool? IsOptional
		{
			get
			{
				return isOptional;
			}
			set
			{
				isOptional = value;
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

		public PathEntry Condition
		{
			get
			{
				return condition;
			}
			set
			{
				condition = value;
			}
		}

		/// <summary>
		/// Target and ItemSchema are the names the array readers use for Condition, the item
		/// type; both read and set the same entry.
		/// </summary>
		public PathEntry Target
		{
			get
			{
				return condition;
			}
			set
			{
				condition = value;
			}
		}

		public PathEntry ItemSchema
		{
			get
			{
				return condition;
			}
			set
			{
				condition = value;
			}
		}
		#endregion
	}
}
