using System;
using Codegen.Core;

namespace Codegen.Angular
{
    /// <summary>
    /// Fluent builder for injectable service options
    /// </summary>
    internal class InjectableBuilder : GeneratorOptions
    {
        public InjectableBuilder()
        {
            // These defaults apply before any fluent call, so callers only override what differs.
            SetResponseWrapper("Observable");
            SetEnableStrictTypes(false);
            SetResponseWrapperImport("import { Observable } from 'rxjs';");
        }

        public bool Enabled { get; private set; }

        internal ErrorHandlingOptions Config { get; set; }

        /// <summary>
        /// Configures whether the feature is enabled, creating a default configuration when enabled
        /// </summary>
        /// <param name="enabled">Whether to enable the feature</param>
        /// <returns>This builder instance for method chaining</returns>
        public InjectableBuilder SetEnabled(bool enabled)
        {
            Enabled = enabled;
            // An existing Config is kept; disabling later does not clear it.
            if (enabled && Config == null)
            {
                var config = new ErrorHandlingOptions();
                config.SetMode(ExportMode.Default);
                Config = config;
            }
            return this;
        }

        internal InjectableBuilder WithConfig(ErrorHandlingOptions config)
        {
            // Supplying a config always enables the feature.
            Enabled = true;
            Config = config ?? throw new ArgumentNullException(nameof(config));
            return this;
        }

        public bool Standalone { get; private set; }

        public InjectableBuilder SetStandalone(bool standalone = true)
        {
            Standalone = standalone;
            return this;
        }

        public string ProvidedIn { get; private set; }

        public InjectableBuilder SetProvidedIn(string providedIn)
        {
            if (string.IsNullOrWhiteSpace(providedIn))
            {
                throw new InvalidOperationException("ProvidedIn value cannot be empty or whitespace. Use null for no providedIn.");
            }

            // Matching ignores case; the stored value is always lower case, for example "Root"
            // becomes "root".
            var normalized = providedIn.ToLowerInvariant();
            if (normalized == "root" || normalized == "platform" || normalized == "any")
            {
                ProvidedIn = normalized;
            }
            else
            {
                throw new InvalidOperationException("Invalid providedIn value '" + providedIn + "'. Valid values are 'root', 'platform', or 'any'.");
            }
            return this;
        }

        /// <summary>
        /// Set by the fluent capabilities of the Angular options builder; each stays off until its
        /// call.
        /// </summary>
        public bool HttpResources { get; set; }

        public bool HttpResourceTrigger { get; set; }

        /// <summary>
        /// With HttpResources, read operations (GET) are written as httpResource methods.
        /// </summary>
        public bool WritesResource(IOperation operation) => HttpResources && operation.GetMethod() == "GET";

        public bool ObserveResponse { get; set; }

        public bool ResponseDateTransformation { get; set; }

        /// <summary>
        /// With ResponseDateTransformation, the operations whose response holds dates map them to
        /// Date objects.
        /// </summary>
        public bool TransformsDates(IOperation operation) => ResponseDateTransformation && operation.GetReturn()?.HoldsDates == true;

        public bool Interceptors { get; set; }

        public bool ServiceDecorator { get; set; }

        /// <summary>
        /// Read only with ServiceDecorator; false means @Service({ autoProvided: false }).
        /// </summary>
        public bool ServiceAutoProvided { get; set; } = true;
    }
}
