/*
 * TypeTemplateBuilder collects a type template and optional placeholders, then builds a
 * TypeExpressionType from them. Configure must be called with a non-blank template before Build.
 * When the callback is null, the replacements from an earlier call are kept.
 */
using System;
using App.Reflection.Proxies;

namespace App.OpenApi {
    internal class TypeTemplateBuilder
        : App.Documents.SchemaNodeVisitor {

        public void Configure(string typeTemplate, Action<ExpressionWriter> configure) {
            // A whitespace-only template also throws ArgumentNullException.
            if (string.IsNullOrWhiteSpace(typeTemplate)) {
                throw new ArgumentNullException(nameof(typeTemplate));
            }
            this.typeTemplate = typeTemplate;
            if (configure != null) {
                var collector = new PlaceholderCollector();
                configure(collector);
                // The collector's placeholders are copied into a new list, replacing any earlier
                // replacements.
                replacements = new System.Collections.Generic.List<App.Contracts.IReplacement>(collector.Placeholders());
            }
        }
        public IServiceSource Build() {
            if (string.IsNullOrWhiteSpace(typeTemplate))
                throw new InvalidOperationException("Type template must be set before building");
            return new TypeExpressionType(typeTemplate, replacements);
        }

        private string typeTemplate;
        private System.Collections.Generic.List<App.Contracts.IReplacement> replacements = new System.Collections.Generic.List<App.Contracts.IReplacement>();
    }
}
