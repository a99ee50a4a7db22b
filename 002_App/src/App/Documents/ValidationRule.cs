using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Runtime.CompilerServices;

#pragma warning disable

namespace App.Documents
{
	/// <summary>
	/// The array info of a schema; nothing here checks that MinItems is at most MaxItems or that
	/// the counts are non-negative.
	/// </summary>
	internal class ValidationRule
	{
		#region ValidationRule实现

		private string itemTypeName;

		private bool isNullable;

		/// <summary>
		/// Null means no lower limit was given, which differs from a limit of 0.
		/// </summary>
		private int? minItems;

		private int? maxItems;

		private bool? uniqueItems;

		private object defaultValue;

		/// <summary>
		/// Stays null until assigned; code reading it must allow for a rule with no condition.
		/// </summary>
		private PathEntry condition;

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

		public int? MinItems
		{
			get
			{
				return minItems;
			}
			set
			{
				minItems = value;
			}
		}

		public int? MaxItems
		{
			get
			{
				return maxItems;
			}
			set
			{
				maxItems = value;
			}
		}

		public bool? UniqueItems
		{
			get
			{
				return uniqueItems;
			}
			set
			{
				uniqueItems = value;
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
