using System;

namespace App.Reflection.Proxies
{
    /// <summary>
    /// Provides extension methods for <see cref="Type"/> objects to handle wrapped types.
    /// </summary>
    internal static class TypeExtensions
    {
        /// <summary>
        /// Determines whether the current type and the specified type can be considered the same,
        /// accounting for both exact matches and types wrapped in a <see cref="WrappedType"/>.
        /// </summary>
        /// <param name="type">The current type.</param>
        /// <param name="compareToType">The type to compare with.</param>
        /// <returns>
        /// <c>true</c> if the types are the same, if one wraps the other, or if both wrap the same type;
        /// otherwise, <c>false</c>.
        /// </returns>
        public static bool IsEquivalentTo(this Type type, Type compareToType)
        {
            // Both sides are unwrapped by one level only, so a WrappedType whose Inner is another
            // WrappedType does not match the innermost type.
            return type == compareToType
                    || (type is WrappedType a && a.Inner == compareToType)
                    || (compareToType is WrappedType b && b.Inner == type)
                    || (type is WrappedType wrappedType
                        && compareToType is WrappedType wrappedCompareToType
                        && wrappedType.Inner == wrappedCompareToType.Inner);
        }
    }
}
