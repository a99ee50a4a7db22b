/*
 * Builds the header text that goes before a generated type declaration. It gathers the types the
 * given type depends on and turns them into import text relative to the type's output path. It
 * also collects element lines from the type's resolved definition, which may be null, in which
 * case every list falls back to empty. Element lines for property bindings and mapped types are
 * passed to the signature formatter along with the raw elements and type mappings. Its output is
 * written first, followed by any header lines and the imports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using App.Contracts;
using App.Reflection.Proxies;

namespace App.Sync
{
    internal class InterfaceEmitter : ITypeDescriptionProvider
    {
        private readonly ISignatureFormatter signatureFormatter;
        private readonly ITypeLabeler typeLabeler;
        private readonly ITypeExpander typeExpander;
        private readonly ITypeListFormatter typeListFormatter;
        private readonly ITypeInfoProvider typeInfoProvider;

        public InterfaceEmitter(
            ISignatureFormatter signatureFormatter,
            ITypeLabeler typeLabeler,
            ITypeExpander typeExpander,
            ITypeListFormatter typeListFormatter,
            ITypeInfoProvider typeInfoProvider)
        {
            this.signatureFormatter = signatureFormatter;
            this.typeLabeler = typeLabeler;
            this.typeExpander = typeExpander;
            this.typeListFormatter = typeListFormatter;
            this.typeInfoProvider = typeInfoProvider;
        }

        public string EmitInterface(Type type)
        {
            // The type itself is filtered out of its own dependency list so it never imports
            // itself.
            var relevantTypes = typeExpander.CollectRelevantTypes(type)
                .Where(w => !App.Reflection.Proxies.TypeExtensions.IsEquivalentTo(type, w))
                .ToList();
            var outputPath = typeLabeler.GetOutputPath(type);
            var imports = typeListFormatter.BuildImports(relevantTypes, outputPath);
            var definition = typeInfoProvider.ResolveDefinition(type);
            var headerLines = definition?.HeaderLines;
            var output = new StringBuilder();

            // With a null definition every list below is empty, but the signature formatter is
            // still called.
            var elements = definition?.Elements ?? new List<ElementMetadata>();
            var propertyLines = (definition?.PropertyBindings ?? new List<PropertyBinding>())
                .Select(w => new ElementMetadata { Text = "property: " + w.Name + ";" })
                .ToList();

            var mappedTypes = definition?.MappedTypes ?? new List<MappedType>();
            var mappedTypeLines = new List<ElementMetadata>();
            foreach (var mappedType in mappedTypes)
            {
                // Each placeholder in the mapped type's name is filled before the line is built;
                // e.g. name "Map<T1>" with a replacement for placeholder "T1" whose
                // ReplacementType is Int32 yields "property: Map<Int32>;".
                var typeText = ReplacePlaceholders(mappedType.Name, mappedType.Items);
                mappedTypeLines.Add(new ElementMetadata { Text = "property: " + typeText + ";" });
            }

            // Property bindings appear twice in the combined list: once above as a text line and
            // once here as a name-only entry whose second argument is null.
            var propertyRefs = (definition?.PropertyBindings ?? new List<PropertyBinding>())
                .Select(w => new ElementMetadata(w.Name, null));

            var allElements = elements
                .Concat(propertyLines)
                .Concat(mappedTypeLines)
                .Concat(propertyRefs)
                .ToList();
            var typeMappings = definition?.TypeMappings ?? new List<TypeMapping>();

            var signature = signatureFormatter.BuildImports(outputPath, allElements, typeMappings);
            var hasSignature = !string.IsNullOrEmpty(signature);
            if (hasSignature)
            {
                output.Append(signature);
            }

            // Header lines and imports are written together and followed by one blank line; when
            // both are absent but a signature was written, a blank line alone follows the
            // signature.
            if (!string.IsNullOrEmpty(imports) || headerLines != null && headerLines.Any())
            {
                headerLines?.ForEach(line => output.AppendLine(line));
                output.Append(imports);
                output.AppendLine();
            }
            else if (hasSignature)
            {
                output.AppendLine();
            }

            return output.ToString();
        }

        /// <summary>
        /// Fills placeholders in list order, skipping any not present in the current text. A
        /// TemplateConfig supplies its Template text, otherwise the replacement type's CLR Name is
        /// used, and "any" when there is no type. Later replacements see the text produced by
        /// earlier ones.
        /// </summary>
        private string ReplacePlaceholders(string template, List<IReplacement> replacements)
        {
            var result = template;
            foreach (var replacement in replacements)
            {
                if (result.IndexOf(replacement.Placeholder, StringComparison.Ordinal) >= 0)
                {
                    string value;
                    if (replacement is TemplateConfig templateConfig)
                    {
                        value = templateConfig.Template;
                    }
                    else if (replacement.ReplacementType != null)
                    {
                        value = replacement.ReplacementType.Name;
                    }
                    else
                    {
                        value = "any";
                    }
                    result = result.Replace(replacement.Placeholder, value);
                }
            }
            return result;
        }
    }
}
