/*
 * Collects four de-duplicated sets (namespaces, type names, member names and IResolverSource
 * items) through Add methods that drop null or empty input, and reports through HasAny whether any
 * set holds an entry. Each set is created once, never replaced, and exposed directly by its
 * property, so callers can also read or change it without the Add filtering.
 */
using App.Reflection.Proxies;

namespace Abstractions
{
    internal class ReferenceSet
    {
        private readonly System.Collections.Generic.HashSet<string> _namespaces = [];

        public System.Collections.Generic.HashSet<string> Namespaces => this._namespaces;

        private readonly System.Collections.Generic.HashSet<string> _typeNames = [];

        public System.Collections.Generic.HashSet<string> TypeNames => this._typeNames;

        private readonly System.Collections.Generic.HashSet<string> _memberNames = [];

        public System.Collections.Generic.HashSet<string> MemberNames => this._memberNames;

        private readonly System.Collections.Generic.HashSet<IResolverSource> _items = [];

        public System.Collections.Generic.HashSet<IResolverSource> Items => this._items;

        public void AddNamespace(string namespaceName)
        {
            if (!string.IsNullOrEmpty(namespaceName))
            {
                this.Namespaces.Add(namespaceName);
            }
        }

        public void AddTypeName(string typeName)
        {
            if (!string.IsNullOrEmpty(typeName))
            {
                this.TypeNames.Add(typeName);
            }
        }

        public void AddMemberName(string memberName)
        {
            if (!string.IsNullOrEmpty(memberName))
            {
                this.MemberNames.Add(memberName);
            }
        }

        public void AddItem(IResolverSource item)
        {
            if (item != null)
            {
                this.Items.Add(item);
            }
        }

        /// <summary>
        /// True as soon as any one of the four sets is non-empty; a fresh instance, or one only
        /// given null or empty input, reports false.
        /// </summary>
        public bool HasAny
        {
            get
            {
                return this.Namespaces.Count > 0 || this.TypeNames.Count > 0 || this.MemberNames.Count > 0 || this.Items.Count > 0;
            }
        }
    }
}
