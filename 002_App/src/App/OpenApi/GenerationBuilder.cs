/*
 * Fluent setters that write generation settings straight onto a shared options object, each
 * assigning one property and returning the same builder so calls can be chained. Nothing is
 * buffered, so every call changes the options at once, and a later call that writes the same
 * property replaces the earlier value.
 */
using System;
using System.Reflection;
using App.Contracts;
using App.Reflection.Proxies;
using EvteNia.TypeScript.Options.Fluent;

namespace App.OpenApi
{
    internal class GenerationBuilder : IGenerationBuilder
    {
        private readonly IEngineOptions _configuration;

        /// <summary>
        /// Null options are rejected here so every setter can write without a check.
        /// </summary>
        public GenerationBuilder(IEngineOptions configuration)
        {
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
        }

        public IGenerationBuilder WithGenerator(LoadOrder loadOrder)
        {
            // WithGenerator, ResetGeneration, DisableCaching and EnableCaching all assign Writer,
            // so only the last of them called has any effect.
            _configuration.Writer = loadOrder;
            return this;
        }

        public IGenerationBuilder ResetGeneration()
        {
            _configuration.Writer = LoadOrder.Reset;
            return this;
        }

        public IGenerationBuilder DisableCaching()
        {
            _configuration.Writer = LoadOrder.NoCache;
            return this;
        }

        public IGenerationBuilder EnableCaching()
        {
            _configuration.Writer = LoadOrder.Cached;
            return this;
        }

        public IGenerationBuilder SetEnabled(bool enabled = true)
        {
            // The flag is stored inverted: SetEnabled() or SetEnabled(true) stores ForceOverwrite
            // = false, and SetEnabled(false) stores true.
            _configuration.ForceOverwrite = !enabled;
            return this;
        }

        public IGenerationBuilder FilterTypes(Func<Type, bool> filter)
        {
            // FilterTypes and IncludeTypesWhere both assign TypeFilter, so whichever runs last
            // replaces the other's predicate.
            _configuration.TypeFilter = filter;
            return this;
        }

        public IGenerationBuilder ExcludeTypesWhere(Func<Type, bool> predicate)
        {
            _configuration.IncludeFilter = predicate;
            return this;
        }

        public IGenerationBuilder WithOptions(MatchScope scope)
        {
            _configuration.Formatter = scope;
            return this;
        }

        public IGenerationBuilder IncludeTypesWhere(Func<Type, bool> predicate)
        {
            _configuration.TypeFilter = predicate;
            return this;
        }

        /// <summary>
        /// This feeds ConstructorSelector; FilterTypes feeds
        /// TypeFilter, which decides whether a constructor is looked up at all.
        /// </summary>
        public IGenerationBuilder SelectConstructors(Func<Type, ConstructorInfo> selector)
        {
            _configuration.ConstructorSelector = selector;
            return this;
        }
    }
}
