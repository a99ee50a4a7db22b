/*
 * Lower-cases only the first character of a property name, e.g. "FromDate" becomes "fromDate", and
 * adds each character of the result to the reserved character set before returning it.
 */
using System;
using System.Reflection;
using App.Reflection.Proxies;

namespace App.Sync
{
	internal class PropertyNameFormatter : INameFormatter
	{
		private readonly ICharSet reservedCharSet;

        public PropertyNameFormatter(ICharSet reservedCharSet)
		{
			this.reservedCharSet = reservedCharSet;
		}

		public string FormatPropertyName(Type type, PropertyInfo propertyInfo)
		{
			var name = propertyInfo.Name;

			var newName = name.Substring(0, 1).ToLower() + name.Substring(1);

            reservedCharSet.AddReservedCharacters(newName.ToCharArray());

			return newName;
		}
	}
}
