using System.Collections.Generic;
using Codegen.Core;

namespace Codegen.Angular
{
    /// <summary>
    /// Error handling settings: the mode covers status codes that have no behavior of their own.
    /// </summary>
    internal class ErrorHandlingOptions
    {
        private ExportMode _mode;
        private readonly Dictionary<int, ImportMode> _behaviors = new Dictionary<int, ImportMode>();

        public ExportMode GetMode()
        {
            return _mode;
        }

        public void SetMode(ExportMode mode)
        {
            _mode = mode;
        }

        /// <summary>
        /// A later call for the same status code replaces the earlier behavior.
        /// </summary>
        public void SetBehavior(int statusCode, ImportMode behavior)
        {
            _behaviors[statusCode] = behavior;
        }

        /// <summary>
        /// Returns a copy, keyed by status code, so callers can group it without changing the
        /// stored settings.
        /// </summary>
        public Dictionary<int, ImportMode> ResolveBehaviors()
        {
            return new Dictionary<int, ImportMode>(_behaviors);
        }
    }
}
