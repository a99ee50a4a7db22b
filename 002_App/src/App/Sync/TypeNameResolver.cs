/*
 * Produces file names and type names for generated output, preferring a definition's FileName over
 * a formatted, kebab-cased name. Registered groups of types make a grouped type's name its
 * definition name plus its 1-based position in the group. Every returned name has its characters
 * passed to the character set, and alias and definition lookups also hand the type to the type
 * selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Contracts;
using App.Reflection.Proxies;

namespace App.Sync
{
    internal class TypeNameResolver : ITypeNamer
    {
        private readonly ITypeInfoProvider _typeInfoProvider;
        private readonly ITypeAliasProvider _aliasProvider;
        private readonly IStringTransform _stringTransform;
        private readonly ICharSet _charSet;
        private readonly IPropertyNamer _propertyNamer;
        private readonly ITypeSelection _typeSelection;
        /// <summary>
        /// Each group's order fixes the numeric suffixes. An open definition found in two groups
        /// makes Single throw in GetGenericTypeIndexName.
        /// </summary>
        private readonly List<List<Type>> _typeGroups = new List<List<Type>>();

        public TypeNameResolver(
            ITypeInfoProvider typeInfoProvider,
            ITypeAliasProvider aliasProvider,
            IStringTransform stringTransform,
            ICharSet charSet,
            IPropertyNamer propertyNamer,
            ITypeSelection typeSelection)
        {
            _typeInfoProvider = typeInfoProvider;
            _aliasProvider = aliasProvider;
            _stringTransform = stringTransform;
            _charSet = charSet;
            _propertyNamer = propertyNamer;
            _typeSelection = typeSelection;
        }

        public string GetFullTypeName(Type type)
        {
            // A non-empty definition FileName is used as is. Otherwise the formatted name is
            // kebab-cased, and enums get ".enum" after the prefix, so the result is name + prefix
            // + ".enum".
            var definedName = _typeInfoProvider.ResolveDefinition(type)?.FileName;
            var hasDefinedName = !string.IsNullOrEmpty(definedName);

            var name = hasDefinedName ? definedName : _propertyNamer.FormatName(type);
            var fileName = hasDefinedName ? name : _stringTransform.ToKebabCase(name);

            var prefix = _aliasProvider.ResolvePrefix(type);
            fileName += prefix;

            var result = type.IsEnum && !hasDefinedName ? fileName + ".enum" : fileName;
            _charSet.AddReservedCharacters(result.ToCharArray());

            return result;
        }

        public string GetAliasedTypeName(Type type)
        {
            // Registered types get the indexed name; any other type falls back to the plain
            // formatted name.
            _typeSelection.Collect(type);

            if (IsTypeRegistered(type))
            {
                var indexedName = GetGenericTypeIndexName(type);
                _charSet.AddReservedCharacters(indexedName.ToCharArray());
                return indexedName;
            }

            var name = _propertyNamer.FormatName(type);
            _charSet.AddReservedCharacters(name.ToCharArray());

            return name;
        }

        public string GetGenericTypeIndexName(Type type)
        {
            var genericDefinition = type.IsGenericType ? type.GetGenericTypeDefinition() : type;

            // The index is the 1-based position in the one group holding the open definition, e.g.
            // second in its group with formatted name Pair gives Pair2. It throws when no group
            // holds it.
            var index = _typeGroups.Single(x => x.Contains(genericDefinition)).IndexOf(genericDefinition) + 1;
            var name = GetDefinitionName(genericDefinition);

            var result = $"{name}{index}";
            _charSet.AddReservedCharacters(result.ToCharArray());

            return result;
        }

        /// <summary>
        /// A constructed generic also counts as registered when its open definition is in a group,
        /// e.g. List&lt;int&gt; with List&lt;&gt; registered.
        /// </summary>
        public bool IsTypeRegistered(Type type)
        {
            return _typeGroups.Any(x => x.Contains(type))
                   || (type.IsGenericType && _typeGroups.Any(x => x.Contains(type.GetGenericTypeDefinition())));
        }

        public void RegisterTypeGroup(IEnumerable<Type> types)
        {
            _typeGroups.Add(types.ToList());
        }

        public void ClearTypeGroups()
        {
            _typeGroups.Clear();
        }

        public string GetDefinitionName(Type type)
        {
            _typeSelection.Collect(type);

            var name = _propertyNamer.FormatName(type);
            _charSet.AddReservedCharacters(name.ToCharArray());

            return name;
        }
    }
}
