using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;

#pragma warning disable

namespace App.Documents
{
	/// <summary>
	/// The reference info of a schema: the referenced path, its id and type, and the resolved target.
	/// </summary>
	internal class ChoiceItem
	{
		#region ChoiceItem实现

		private string code;

		/// <summary>
		/// Whatever TypeFlags holds, an unset ReferenceType keeps that type's default value.
		/// </summary>
		private TypeFlags referenceType;

		private string referenceId;

		/// <summary>
		/// Defaults to false, so a reference is local unless a caller sets it.
		/// </summary>
		private bool isExternal;

		private string externalResource;

		private bool isNullable;

		/// <summary>
		/// Null until assigned, so a reference may have no resolved target.
		/// </summary>
		private PathEntry targetType;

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

		public TypeFlags ReferenceType
		{
			get
			{
				return referenceType;
			}
			set
			{
				referenceType = value;
			}
		}

		public string ReferenceId
		{
			get
			{
				return referenceId;
			}
			set
			{
				referenceId = value;
			}
		}

		public bool IsExternal
		{
			get
			{
				return isExternal;
			}
			set
			{
				isExternal = value;
			}
		}

		public string ExternalResource
		{
			get
			{
				return externalResource;
			}
			set
			{
				externalResource = value;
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

		public PathEntry TargetType
		{
			get
			{
				return targetType;
			}
			set
			{
				targetType = value;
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
