/*
 * Mutable result holding a timestamp and the list of generated type mappings.
 */
namespace App.Sync
{
    internal class ScanResult : App.Contracts.ICounterState
    {
        public long Timestamp
        {
            get { return timestamp; }
            set { timestamp = value; }
        }

        private long timestamp;


        public System.Collections.Generic.List<App.Contracts.GeneratedTypeMapping> TypeMappings
        {
            get { return typeMappings; }
            set { typeMappings = value; }
        }

        /// <summary>
        /// Starts as an empty list, so callers can Add without a null check. The setter can still
        /// replace it with null.
        /// </summary>
        private System.Collections.Generic.List<App.Contracts.GeneratedTypeMapping> typeMappings =
            new System.Collections.Generic.List<
                App.Contracts.GeneratedTypeMapping>();
    }
}
