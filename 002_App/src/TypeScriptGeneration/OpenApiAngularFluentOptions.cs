/*
 * Fluent options for generating Angular clients from OpenAPI, holding three stores: base options,
 * an Angular injectable builder and operation filter options. Diagnostics, file management, naming
 * and TypeScript settings are handed to the base options. Angular and OpenAPI settings are edited
 * through builders over the local stores. Every With method returns this same instance so calls
 * can be chained, and explicit interface members route the narrower IAngularFluentOptions
 * contracts to the public methods.
 */
#nullable enable
using Codegen.Angular;
using Codegen.Core;
using EvteNia.OpenApi.Options.Fluent;
using EvteNia.TypeScript.Angular.Shared.Options.Fluent;
using EvteNia.TypeScript.Angular.Shared.Options.Fluent.Contexts;
using EvteNia.TypeScript.Options.Fluent;
using EvteNia.TypeScript.Options.Fluent.Contexts;
using EvteNia.TypeScript.OpenApi.Angular.Options.Fluent;
using System;

namespace TypeScriptGeneration
{
    internal class OpenApiAngularFluentOptions : IOpenApiAngularFluentOptions, IAngularFluentOptions, IAngularContext<IAngularFluentOptions>, IDiagnosticsContext<IOpenApiAngularFluentOptions>, IFileManagementContext<IOpenApiAngularFluentOptions>, INamingContext<IOpenApiAngularFluentOptions>, EvteNia.OpenApi.Options.Fluent.IOpenApiContext<IOpenApiAngularFluentOptions>
    {
        private readonly IOptions _baseOptions;
        private readonly InjectableBuilder _angularOptions;
        private readonly OperationFilterOptions _openApiOptions;
        /// <summary>
        /// When no filter options are given, a fresh OperationFilterOptions is created, so the
        /// third store is never null.
        /// </summary>
        public OpenApiAngularFluentOptions(IOptions baseOptions, InjectableBuilder angularOptions) : this(baseOptions, angularOptions, new OperationFilterOptions()) { }
        public OpenApiAngularFluentOptions(IOptions baseOptions, InjectableBuilder angularOptions, OperationFilterOptions openApiOptions)
        {
            // Null stores are rejected here, so the getters and With methods use them without
            // checks.
            this._baseOptions = baseOptions ?? throw new System.ArgumentNullException("baseOptions");
            this._angularOptions = angularOptions ?? throw new System.ArgumentNullException("angularOptions");
            this._openApiOptions = openApiOptions ?? throw new System.ArgumentNullException("openApiOptions");
        }
        public InjectableBuilder AngularOptions
        {
            get { return this._angularOptions; }
        }
        public IOptions BaseOptions
        {
            get { return this._baseOptions; }
        }
        public OperationFilterOptions OpenApiOptions
        {
            get { return this._openApiOptions; }
        }
        public IOpenApiAngularFluentOptions WithAngularOptions(Action<IAngularOptionsBuilder> configure)
        {
            if (configure == null)
                throw new System.ArgumentNullException("configure");
            // The builder is handed the stored InjectableBuilder itself. Unlike
            // WithOpenApiOptions, nothing is written back after configure returns.
            AngularOptionsBuilder builder = new AngularOptionsBuilder(this._angularOptions);
            configure(builder);
            return this;
        }
        IAngularFluentOptions IAngularContext<IAngularFluentOptions>.WithAngularOptions(Action<IAngularOptionsBuilder> configure)
        {
            return this.WithAngularOptions(configure);
        }
        public IOpenApiAngularFluentOptions WithDiagnostics(Action<IDiagnosticsBuilder> configure)
        {
            this._baseOptions.WithDiagnostics(configure);
            return this;
        }
        public IOpenApiAngularFluentOptions WithFileManagement(Action<IFileManagementBuilder> configure)
        {
            this._baseOptions.WithFileManagement(configure);
            return this;
        }
        public IOpenApiAngularFluentOptions WithNaming(Action<INamingBuilder> configure)
        {
            this._baseOptions.WithNaming(configure);
            return this;
        }
        public IOpenApiAngularFluentOptions WithOpenApiOptions(Action<IOpenApiOptionsBuilder> configure)
        {
            if (configure == null)
                throw new ArgumentNullException(nameof(configure));
            // Filter settings are copied into a separate FilterOptions and configured there. They
            // are then written back field by field, so the stored OperationFilterOptions instance
            // stays the same while its values change.
            FilterOptions filterOptions = new FilterOptions();
            filterOptions.Enabled = this._openApiOptions.IsEnabled;
            filterOptions.OperationFilter = this._openApiOptions.OperationFilter;
            filterOptions.HeaderFilter = this._openApiOptions.HeaderFilter;
            // The mappings, keyed by OpenAPI type and format, are copied so that the builder edits
            // the copy. If configure throws, no stored field changes, because write-back comes
            // only after configure returns.
            filterOptions.TypeMappings = new Dictionary<(string OpenApiType, string Format), Type>(this._openApiOptions.TypeMappings);
            OpenApiOptionsBuilder openApiOptionsBuilder = new OpenApiOptionsBuilder(filterOptions);
            configure(openApiOptionsBuilder);
            this._openApiOptions.IsEnabled = filterOptions.Enabled;
            this._openApiOptions.OperationFilter = filterOptions.OperationFilter;
            this._openApiOptions.HeaderFilter = filterOptions.HeaderFilter;
            // From here the stored TypeMappings refers to the copied dictionary rather than the
            // one it held before.
            this._openApiOptions.TypeMappings = filterOptions.TypeMappings;
            return this;
        }
        /// <summary>
        /// TypeScript file settings go to the base options, like diagnostics and file management.
        /// </summary>
        public IOpenApiAngularFluentOptions WithTypeScriptOptions(Action<ITypeScriptOptionsBuilder> configure)
        {
            this._baseOptions.WithTypeScriptOptions(configure);
            return this;
        }
        IAngularFluentOptions ITypeScriptContext<IAngularFluentOptions>.WithTypeScriptOptions(Action<ITypeScriptOptionsBuilder> configure)
        {
            return this.WithTypeScriptOptions(configure);
        }
    }
}
