/*
 * Turns fluent option calls into direct writes on one InjectableBuilder passed in by the caller,
 * so each With method changes that shared object at once and returns the same builder for
 * chaining. Nested builders for httpResource and the @Service() decorator get that same
 * InjectableBuilder. Error handling instead goes through a fresh ErrorHandlingOptions, which is
 * passed to WithConfig once its callback has run. Settings stored in properties keep the value of
 * the last call.
 */
using System;
using Codegen.Angular;
using Codegen.Core;
using EvteNia.TypeScript.Angular.Shared.Options.Fluent.Capabilities;

namespace EvteNia.TypeScript.Angular.Shared.Options.Fluent
{
    /// <summary>
    /// Fluent wrapper that writes options straight into the shared InjectableBuilder.
    /// </summary>
    internal class AngularOptionsBuilder : IAngularOptionsBuilder
    {
        private readonly InjectableBuilder _options;
        public AngularOptionsBuilder(InjectableBuilder options)
        {
            // A null options object is rejected here, so every With method can write to it without
            // a check.
            _options = options ?? throw new ArgumentNullException(nameof(options));
        }
        public IAngularOptionsBuilder WithMethodNames(Func<IModelTree, string> methodNamesRule)
        {
            // Only the delegate is stored; it is not called here, so a null rule passes without
            // error.
            _options.NameFormatter = methodNamesRule;
            return this;
        }
        public IAngularOptionsBuilder WithDocumentation()
        {
            _options.SetEmitDocumentation(true);
            return this;
        }
        /// <summary>
        /// The threshold is kept in the indent-size setting, which the signature builder reads as
        /// the parameter count from which an options object is used.
        /// </summary>
        public IAngularOptionsBuilder WithOptionsObjectThreshold(int threshold)
        {
            // The value is passed on as given, with no range check here.
            _options.SetOptionsThreshold(threshold);
            return this;
        }
        public IAngularOptionsBuilder WithBaseUrlToken(string tokenName = "BASE_URL")
        {
            // Only the name is stored; with no argument it is BASE_URL.
            _options.BaseUrlVariableName = tokenName;
            return this;
        }
        /// <summary>
        /// Without per-code settings, 4xx responses give null and 5xx responses throw.
        /// </summary>
        public IAngularOptionsBuilder WithErrorHandling()
        {
            _options.WithConfig(CreateErrorHandlingOptions());
            return this;
        }
        /// <summary>
        /// Listed status codes get their own behavior; the others keep the 4xx/5xx default.
        /// </summary>
        public IAngularOptionsBuilder WithErrorHandling(Action<IErrorHandlingBuilder> configure)
        {
            if (configure == null)
                throw new ArgumentNullException(nameof(configure));
            // The config is set to the default mode before the callback writes status codes into
            // it. It is handed to the options only after the callback returns, so if configure
            // throws, no error configuration is written.
            ErrorHandlingOptions config = CreateErrorHandlingOptions();
            configure(new ErrorHandlingBuilder(config));
            _options.WithConfig(config);
            return this;
        }
        public IAngularOptionsBuilder WithInjectFunction()
        {
            _options.SetStandalone(true);
            return this;
        }
        public IAngularOptionsBuilder WithProvidedIn(string providedIn)
        {
            _options.SetProvidedIn(providedIn);
            return this;
        }
        public IAngularOptionsBuilder WithHttpResources()
        {
            _options.HttpResources = true;
            return this;
        }
        public IAngularOptionsBuilder WithHttpResources(Action<IHttpResourceBuilder> configure)
        {
            if (configure == null)
                throw new ArgumentNullException(nameof(configure));
            // The flag is set before configure runs, so the callback need not turn httpResource
            // on, and a throwing callback still leaves it on.
            _options.HttpResources = true;
            // The nested builder writes into the same options object, so its settings take effect
            // with no further step.
            configure(new HttpResourceBuilder(_options));
            return this;
        }
        public IAngularOptionsBuilder WithObserveResponse()
        {
            _options.ObserveResponse = true;
            return this;
        }
        public IAngularOptionsBuilder WithResponseDateTransformation()
        {
            _options.ResponseDateTransformation = true;
            return this;
        }
        public IAngularOptionsBuilder WithInterceptors()
        {
            _options.Interceptors = true;
            return this;
        }
        /// <summary>
        /// @Service() services take their dependencies through inject(), so this also turns that on.
        /// </summary>
        public IAngularOptionsBuilder WithServiceDecorator()
        {
            _options.ServiceDecorator = true;
            _options.SetStandalone(true);
            return this;
        }
        public IAngularOptionsBuilder WithServiceDecorator(Action<IServiceDecoratorBuilder> configure)
        {
            if (configure == null)
                throw new ArgumentNullException(nameof(configure));
            // The plain overload runs first, so the decorator flag and inject() are both on before
            // the callback. The callback can then only change whether the service is provided
            // automatically.
            WithServiceDecorator();
            configure(new ServiceDecoratorBuilder(_options));
            return this;
        }
        private static ErrorHandlingOptions CreateErrorHandlingOptions()
        {
            var config = new ErrorHandlingOptions();
            // Both WithErrorHandling overloads start from this one default mode.
            config.SetMode(ExportMode.Return4xx_Null_5xx_Throw);
            return config;
        }
    }
}
