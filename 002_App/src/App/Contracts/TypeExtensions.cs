/*
 * Extension helpers that classify a Type as a generic collection or as a Nullable<T>.
 */
namespace App.Contracts
{
    internal static class TypeExtensions
    {
        /// <summary>
        /// Compares only the open generic definition, so List&lt;string&gt; and
        /// IEnumerable&lt;int&gt; match. int[], string, Dictionary&lt;K,V&gt;, HashSet&lt;T&gt; and
        /// IReadOnlyList&lt;T&gt; do not match. A non-generic type returns false before
        /// GetGenericTypeDefinition is called.
        /// </summary>
        public static bool IsCollectionType(this System.Type
            type)
        {
            return type.IsGenericType &&
                   MatchesAny(type.GetGenericTypeDefinition(), typeof(System.Collections.Generic.IEnumerable<>),
                       typeof(System.Collections.Generic.ICollection<>),
                       typeof(System.Collections.Generic.IList<>), typeof(System.Collections.Generic.List<>),
                       typeof(System.Collections.ObjectModel.Collection<>));
        }

        /// <summary>
        /// True only for Nullable&lt;T&gt; such as int?. Reference types return false, with or
        /// without nullable annotations.
        /// </summary>
        public static bool IsNullableType(this System.Type type)
        {
            return System.Nullable.GetUnderlyingType(type) != null;
        }

        private static bool MatchesAny(System.Type definition, params System.Type[] types)
        {
            return System.Linq.Enumerable.Any(types,
                new System.Func<System.Type, bool>((System.Type candidate) =>
                {
                    return definition == candidate;
                }));
        }
    }
}
