/*
 * Builds the import header for one mapping. It walks the nested type lists among the mapping's
 * members and collects the mappings bound by template custom files. It merges those with the
 * mapping's own children and passes them to the signature formatter, and passes all distinct
 * collected types to the type-list formatter. The output is signature imports, then each tag on
 * its own line, then type imports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using App.Contracts;
using App.OpenApi;
using App.Reflection.Proxies;

namespace App.Sync
{
    internal class DocumentationBuilder : IMemberFormatter
    {
        private readonly ISignatureFormatter _signatureFormatter;

        private readonly ITypeListFormatter _typeListFormatter;

        private readonly ITypeCollector _typeCollector;

        public DocumentationBuilder(ISignatureFormatter signatureFormatter, ITypeListFormatter typeListFormatter,
            ITypeCollector typeCollector)
        {
            _signatureFormatter = signatureFormatter;
            _typeListFormatter = typeListFormatter;
            _typeCollector = typeCollector;
        }

        public string Build(TypeMapping mapping)
        {
            var types = _typeCollector.GetDistinctTypes();
            var builder = new StringBuilder();
            // Null members are treated as an empty list, so a mapping without members still gets
            // type imports and tags.
            var members = mapping.Members ?? new List<ElementMetadata>();
            var relatedMappings = new List<TypeMapping>();
            foreach (var typeList in members.OfType<ScriptTypeList>())
            {
                foreach (var definition in typeList.Definitions)
                {
                    CollectRelated(definition, relatedMappings);
                }
            }

            // Concat requires mapping.Children to be non-null. Distinct drops a related mapping
            // that is already a child.
            var children = mapping.Children.Concat(relatedMappings).Distinct().ToList();
            // A null name reaches the signature formatter as an empty string but reaches the
            // type-list formatter as null.
            var signatureImports = _signatureFormatter.BuildImports(mapping.Name ?? string.Empty, members, children);
            var typeImports = _typeListFormatter.BuildImports(types, mapping.Name);
            var tags = mapping.Tags;
            if (!string.IsNullOrEmpty(signatureImports))
            {
                builder.Append(signatureImports);
            }

            // Tags are written even when there are no type imports. They always come before the
            // type imports.
            if (!string.IsNullOrEmpty(typeImports) || tags != null && tags.Any())
            {
                tags?.ForEach(tag => builder.AppendLine(tag));
                builder.Append(typeImports);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Searches depth-first through nested builder definitions and stops at a null source or a
        /// null builder. Results accumulate into the shared relatedMappings list.
        /// </summary>
        private void CollectRelated(IServiceSource serviceSource, List<TypeMapping> relatedMappings)
        {
            if (serviceSource?.Builder == null)
            {
                return;
            }

            // The query is lazy, so AddRange evaluates Contains as each item is added. A binding
            // that repeats within one batch is therefore skipped as well.
            var newMappings = serviceSource.Builder.Items.OfType<TemplateConfig>()
                .Where(x => x.CustomFiles != null)
                .SelectMany(x => x.CustomFiles)
                .OfType<ContextArgument>()
                .Select(x => x.GetBinding())
                .Where(x => !relatedMappings.Contains(x));
            relatedMappings.AddRange(newMappings);
            foreach (var definition in serviceSource.Builder.Definitions)
            {
                CollectRelated(definition, relatedMappings);
            }
        }
    }
}
