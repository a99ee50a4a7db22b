using System.Collections.Generic;
using Abstractions;

namespace Codegen.Core
{
    /// <summary>
    /// Mutable settings bag passed to the generators; collections start empty and strings empty,
    /// except ServiceTag, which starts null.
    /// </summary>
    internal class ParametersParseResult
    {
        private string clientName = "";

        private List<ExtraSetting> extraSettings = new List<ExtraSetting>();

        private bool includeOperations;

        private bool includeModels;

        private int maxDepth;

        private int maxNameLength;

        /// <summary>
        /// When set, path arguments are read from an "options" object instead of separate
        /// variables.
        /// </summary>
        private bool useOptionsPrefix;

        private string serviceTag;

        private List<IParameter> parameters = new List<IParameter>();

        public string GetClientName() => clientName;

        public void SetClientName(string value) => clientName = value;

        public List<ExtraSetting> GetExtraSettings() => extraSettings;

        /// <summary>
        /// The list is stored as given, not copied, so later changes by the caller are seen here.
        /// </summary>
        public void SetExtraSettings(List<ExtraSetting> value) => extraSettings = value;

        public bool GetIncludeOperations() => includeOperations;

        public void SetIncludeOperations(bool value) => includeOperations = value;

        public bool GetIncludeModels() => includeModels;

        public void SetIncludeModels(bool value) => includeModels = value;

        public int GetMaxDepth() => maxDepth;

        public void SetMaxDepth(int value) => maxDepth = value;

        public int GetMaxNameLength() => maxNameLength;

        public void SetMaxNameLength(int value) => maxNameLength = value;

        public bool GetUseOptionsPrefix() => useOptionsPrefix;

        public void SetUseOptionsPrefix(bool value) => useOptionsPrefix = value;

        public string ServiceTag
        {
            get => serviceTag;
            set => serviceTag = value;
        }

        public List<IParameter> GetParameters() => parameters;

        public void SetParameters(List<IParameter> value) => parameters = value;

        /// <summary>
        /// The parameter declarations that the client name joins, one per parameter, e.g.
        /// "page?: number".
        /// </summary>
        public List<string> Declarations { get; set; } = new List<string>();
    }
}
