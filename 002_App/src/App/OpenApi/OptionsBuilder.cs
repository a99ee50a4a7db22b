using System;
using System.Collections.Generic;
using App.Contracts;
using EvteNia.TypeScript.Options.Fluent;
using EvteNia.TypeScript.Options.Fluent.Contexts;

namespace App.OpenApi
{
    /// <summary>
    /// One object serves as the root options and as every section context, and all sub-builders
    /// write to the same engine options.
    /// </summary>
    internal class OptionsBuilder : IOptions,
        IFilterRulesContext<IOptions>,
        INamingContext<IOptions>,
        IFileManagementContext<IOptions>,
        IGenerationContext<IOptions>,
        IDiagnosticsContext<IOptions>,
        IDynamicTemplatesContext<IOptions>
    {
        private readonly IEngineOptions _configuration;
        /// <summary>
        /// The store starts empty, and nothing in this class ever writes to it.
        /// </summary>
        private readonly Dictionary<string, object> _optionStore = new Dictionary<string, object>();

        internal Dictionary<string, object> GetOptionStore() => _optionStore;

        public OptionsBuilder(IEngineOptions configuration)
        {
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
        }

        /// <summary>
        /// Configure additional file rules for excluding file output, etc.
        /// </summary>
        /// <param name="configure">The configuration delegate.</param>
        public IOptions WithFilterRules(Action<IFilterRulesBuilder> configure)
        {
            // A new sub-builder is made on each call but shares the engine options, so settings
            // from earlier calls stay in place.
            var builder = new FilterRulesBuilder(_configuration);
            // A null delegate is skipped, and the call still returns this so the chain continues.
            configure?.Invoke(builder);
            return this;
        }

        /// <summary>
        /// Configure naming of files, types and endpoints.
        /// </summary>
        public IOptions WithNaming(Action<INamingBuilder> configure)
        {
            var builder = new NamingBuilder(_configuration);
            configure?.Invoke(builder);
            return this;
        }

        /// <summary>
        /// Configure how generated files are managed.
        /// </summary>
        /// <param name="configure">The configuration delegate.</param>
        public IOptions WithFileManagement(Action<IFileManagementBuilder> configure)
        {
            var builder = new FileManagementBuilder(_configuration);
            configure?.Invoke(builder);
            return this;
        }

        /// <summary>
        /// Configure how the code will be generated.
        /// </summary>
        /// <param name="configure">The configuration delegate.</param>
        public IOptions WithGeneration(Action<IGenerationBuilder> configure)
        {
            var builder = new GenerationBuilder(_configuration);
            configure?.Invoke(builder);
            return this;
        }

        /// <summary>
        /// Configure diagnostics.
        /// </summary>
        /// <param name="configure">The configuration delegate.</param>
        public IOptions WithDiagnostics(Action<IDiagnosticsBuilder> configure)
        {
            var builder = new DiagnosticsBuilder(_configuration);
            configure?.Invoke(builder);
            return this;
        }

        /// <summary>
        /// Configure dynamic templates.
        /// </summary>
        /// <param name="configure">The configuration delegate.</param>
        public IOptions WithDynamicTemplates(Action<IDynamicTemplateBuilder> configure)
        {
            var builder = new DynamicTemplateBuilder(_configuration);
            configure?.Invoke(builder);
            return this;
        }

        /// <summary>
        /// Configure the layout of the generated TypeScript files.
        /// </summary>
        /// <param name="configure">The configuration delegate.</param>
        public IOptions WithTypeScriptOptions(Action<ITypeScriptOptionsBuilder> configure)
        {
            var builder = new TypeScriptOptionsBuilder(_configuration);
            configure?.Invoke(builder);
            return this;
        }
    }
}
