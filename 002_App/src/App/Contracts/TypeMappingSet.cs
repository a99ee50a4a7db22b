/*
 * Pairs a sequence of generated type mappings with a timeout value; both are fixed at construction
 * and read through getter methods.
 */
namespace App.Contracts
{
    internal class TypeMappingSet
    {
        /// <summary>
        /// The sequence is kept as given, so a lazy one is re-evaluated on each enumeration of
        /// Mappings().
        /// </summary>
        private readonly System.Collections.Generic.IEnumerable<GeneratedTypeMapping> mappings;
        private readonly long timeout;

        public System.Collections.Generic.IEnumerable<GeneratedTypeMapping> Mappings()
        {
            return mappings;
        }

        public long Timeout()
        {
            return timeout;
        }

        internal TypeMappingSet(
            System.Collections.Generic.IEnumerable<GeneratedTypeMapping>
                mappings,
            long
                timeout)
        {
            this.mappings = mappings;
            this.timeout = timeout;
        }
    }
}
