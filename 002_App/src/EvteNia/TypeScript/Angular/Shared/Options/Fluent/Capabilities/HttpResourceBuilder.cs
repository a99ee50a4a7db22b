/*
 * Lets the httpResource callback of the Angular options builder turn on its trigger flag, written
 * directly into the InjectableBuilder it was given, which must not be null. WithTrigger returns
 * the same builder for chaining.
 */
using System;
using Codegen.Angular;

namespace EvteNia.TypeScript.Angular.Shared.Options.Fluent.Capabilities
{
    /// <summary>
    /// Writes the httpResource settings straight into the shared Angular options.
    /// </summary>
    internal class HttpResourceBuilder : IHttpResourceBuilder
    {
        private readonly InjectableBuilder _options;
        public HttpResourceBuilder(InjectableBuilder options)
        {
            _options = options ?? throw new ArgumentNullException(nameof(options));
        }
        public IHttpResourceBuilder WithTrigger()
        {
            _options.HttpResourceTrigger = true;
            return this;
        }
    }
}
