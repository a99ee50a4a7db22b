/*
 * Gives the @Service() callback its one setting, written directly into the InjectableBuilder it
 * shares with the Angular options builder. ComponentScoped turns automatic providing off, and
 * calling it again leaves it off.
 */
using System;
using Codegen.Angular;

namespace EvteNia.TypeScript.Angular.Shared.Options.Fluent.Capabilities
{
    /// <summary>
    /// Writes the @Service() scope straight into the shared Angular options.
    /// </summary>
    internal class ServiceDecoratorBuilder : IServiceDecoratorBuilder
    {
        private readonly InjectableBuilder _options;
        public ServiceDecoratorBuilder(InjectableBuilder options)
        {
            _options = options ?? throw new ArgumentNullException(nameof(options));
        }
        public IServiceDecoratorBuilder ComponentScoped()
        {
            _options.ServiceAutoProvided = false;
            return this;
        }
    }
}
