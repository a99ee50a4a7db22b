/*
 * Turns a type's namespace into a directory-style path. The start is the namespace of the
 * configured model container equivalent to the type, or else of the type itself. Regex
 * replacements from excluded imports are then applied, followed by those from rules whose
 * predicate is null or accepts the type. Each dot-separated segment is kebab-cased, and the
 * segments are joined with the platform separator, with a separator at both ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using App.Contracts;
using App.Reflection.Proxies;

namespace App.Sync
{
    internal class OutputPathBuilder : ITypeLabeler
    {
        private readonly IEngineOptions _settings;
        private readonly IStringTransform _valueToFileNameConverter;

        private readonly List<TypeMetadata> _injectOutlets;

        public OutputPathBuilder(IEngineOptions settings, IStringTransform valueToFileNameConverter)
        {
            _settings = settings;
            _valueToFileNameConverter = valueToFileNameConverter;
            // Model containers are collected once here, so handlers added to the settings later
            // are not seen.
            _injectOutlets = _settings.Handlers.SelectMany(handler => handler.Models).ToList();
        }

        public string GetOutputPath(Type type)
        {
            // SingleOrDefault throws if more than one configured container is equivalent to the
            // type.
            var path = (_injectOutlets.Select(t => t.GetContainer()).SingleOrDefault(t => App.Reflection.Proxies.TypeExtensions.IsEquivalentTo(t, type)) ?? type).Namespace;
            // Each entry's Name is the regex pattern and its Path the replacement; a null
            // namespace stays null through every step.
            path = _settings.ExcludedImports.Aggregate(path, (current, entry) => current == null ? null : Regex.Replace(current, entry.Name, entry.Path));
            path = _settings.Rules.Where(t => t.Predicate == null || t.Predicate(type)).SelectMany(t => t.NamespaceMappings).Aggregate(path, (current, entry) => current == null ? null : Regex.Replace(current, entry.Name, entry.Path));
            // Empty segments are dropped, so "A..B" yields two segments; a null path leaves just
            // the single leading separator.
            var dependencies = path?.Split('.').Where(t => !string.IsNullOrEmpty(t)).ToList();

            StringBuilder builder = new StringBuilder();
            char separator = Path.DirectorySeparatorChar;
            builder.Append(separator);
            dependencies?.ForEach(dependency =>
            {
                builder.Append($"{_valueToFileNameConverter.ToKebabCase(dependency, false)}{separator}");
            });

            return builder.ToString();
        }
    }
}
