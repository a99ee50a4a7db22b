/*
 * Flattens the file mappings of all configured handlers into one list, in handler order and
 * without removing duplicates. For each mapping that has an alias, it builds wrapped type
 * metadata, registers it, and writes a label and children back onto that mapping. The returned
 * list holds the same mapping objects that registration changed, so callers see those updates.
 * Mappings without an alias come back unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using App.Contracts;
using App.Reflection.Proxies;

namespace App.Sync
{
    internal class AttributeCollector : IMemberListProvider
    {
        private readonly IEngineOptions _config;

        private readonly ITypeRegistrar _typeRegistrar;

        private readonly IStringTransform _stringTransform;

        public AttributeCollector(IEngineOptions config, ITypeRegistrar typeRegistrar, IStringTransform stringTransform)
        {
            _config = config;
            _typeRegistrar = typeRegistrar;
            _stringTransform = stringTransform;
        }

        public List<TypeMapping> CollectItems()
        {
            var mappings = _config.Handlers.SelectMany(x => x.Files).ToList();
            foreach (var mapping in mappings.Where(x => x.HasAlias))
            {
                Register(mapping);
            }

            return mappings;
        }

        /// <summary>
        /// Metadata is filled from the mapping before registration, and the label is read
        /// afterwards. An explicit label wins; otherwise the kebab-cased type name is used. If both
        /// are empty, mapping.Label keeps its previous value.
        /// </summary>
        private void Register(TypeMapping mapping)
        {
            var itemRef = new ItemRef(mapping.Alias, mapping.Prefix);
            var wrappedType = new WrappedType(itemRef);
            var metadata = new TypeMetadata(mapping.Sources, wrappedType);
            metadata.SetTypeName(mapping.Suffix);
            metadata.SetNullable(mapping.Prefix);
            metadata.SetFileName(mapping.Suffix);
            _typeRegistrar.Register(itemRef, metadata);
            if (!string.IsNullOrEmpty(metadata.GetLabel()))
            {
                mapping.Label = metadata.GetLabel();
            }
            else if (!string.IsNullOrEmpty(metadata.GetTypeName()))
            {
                mapping.Label = _stringTransform.ToKebabCase(metadata.GetTypeName());
            }

            // Children are replaced only when the metadata has some, so existing children on the
            // mapping survive otherwise.
            if (metadata.HasChildren())
            {
                mapping.Children = metadata.GetChildren();
            }
        }
    }
}
