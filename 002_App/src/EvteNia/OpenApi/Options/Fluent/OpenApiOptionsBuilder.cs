/*
 * OpenApiOptionsBuilder fluently configures the FilterOptions passed to its constructor, changing
 * that object in place and returning itself so calls can be chained. A repeated filter call
 * replaces the earlier filter. A type mapping is keyed by its (type, format) pair, so mapping the
 * same pair again replaces the earlier CLR type.
 */
using System;
using EvteNia.OpenApi.Models;
using Codegen.Core;

namespace EvteNia.OpenApi.Options.Fluent {
    internal class OpenApiOptionsBuilder : IOpenApiOptionsBuilder {
        private readonly FilterOptions _options;
        public OpenApiOptionsBuilder(FilterOptions options) {
            _options = options ?? throw new ArgumentNullException(nameof(options));
        }
        public IOpenApiOptionsBuilder WithStrictValidation() {
            // Enabled is the flag the loader reads to make reader diagnostics fatal.
            _options.Enabled = true;
            return this;
        }
        public IOpenApiOptionsBuilder WithOperationFilter(Func<IOperationContext, bool> filter) {
            _options.OperationFilter = filter;
            return this;
        }
        public IOpenApiOptionsBuilder WithHeaderFilter(Func<IHeaderFilterContext, bool> filter) {
            _options.HeaderFilter = filter;
            return this;
        }
        public IOpenApiOptionsBuilder WithTypeMapping(string openApiType, string format, Type clrType) {
            _options.TypeMappings[(openApiType, format)] = clrType;
            return this;
        }
    }
}
