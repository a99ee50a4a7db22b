/*
 * Carries the options of a primitive field: a title or format name, a tag, nullability, value
 * bounds, required and hidden flags, a size, a caption and an item list. Format reads and writes
 * the same field as Title, so setting one replaces the other.
 */
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

#pragma warning disable

namespace App.Documents
{
	internal class FieldOptions
	{
		#region FieldOptions实现

		private string title;

		private object tag;

		private bool isNullable;

		/// <summary>
		/// MinValue and MaxValue are nullable decimals, so an unset bound is null rather than zero;
		/// nothing checks that MinValue is at most MaxValue.
		/// </summary>
		private decimal? minValue;

		private decimal? maxValue;

		/// <summary>
		/// IsRequired and IsHidden are nullable, so null marks an unset flag apart from false,
		/// while IsNullable defaults to false.
		/// </summary>
		private bool? isRequired;

		private bool? isHidden;

		private int? width;

		private int? height;

		private string caption;

		/// <summary>
		/// Null until assigned, so readers must handle a missing list.
		/// </summary>
		private List<object> items;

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

		public object Tag
		{
			get
			{
				return tag;
			}
			set
			{
				tag = value;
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

		public decimal? MinValue
		{
			get
			{
				return minValue;
			}
			set
			{
				minValue = value;
			}
		}

		public decimal? MaxValue
		{
			get
			{
				return maxValue;
			}
			set
			{
				maxValue = value;
			}
		}

		public bool? IsRequired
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

		public bool? IsHidden
		{
			get
			{
				return isHidden;
			}
			set
			{
				isHidden = value;
			}
		}

		public int? Width
		{
			get
			{
				return width;
			}
			set
			{
				width = value;
			}
		}

		public int? Height
		{
			get
			{
				return height;
			}
			set
			{
				height = value;
			}
		}

		public string Caption
		{
			get
			{
				return caption;
			}
			set
			{
				caption = value;
			}
		}

		public List<object> Items
		{
			get
			{
				return items;
			}
			set
			{
				items = value;
			}
		}

		/// <summary>
		/// The primitive's format name ("int32", "double"...), which the type mappers read as Format;
		/// the same value as Title.
		/// </summary>
		public string Format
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
		#endregion
	}
}
