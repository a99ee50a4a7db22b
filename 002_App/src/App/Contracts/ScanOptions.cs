/*
 * Holds a type list and per-type delegates that drive scanning: a filter, name, namespace and
 * class-name selectors, namespace include and exclude lists, element metadata, output path and
 * output casing. Each value is read through a parameterless method and written through a
 * one-argument method of the same or another name, and all values start null. Several writers
 * share the names Mappings and ExcludedNamespaces, so C# chooses the field to set from the
 * delegate type of the argument.
 */
namespace App.Contracts
{
    internal class ScanOptions
    {
        public System.Collections.Generic.IEnumerable<
            System.Type> Types()
        {
            return types;
        }

        internal void Types(System.Collections.Generic.IEnumerable<System.Type> value)
        {
            types = value;
        }

        private System.Collections.Generic.IEnumerable<System.Type> types;


        public System.Func<System.Type, bool> TypeFilter()
        {
            return typeFilter;
        }

        /// <summary>
        /// This Mappings overload is the one that writes typeFilter. A lambda picks the overload by
        /// its return type: t =&gt; true lands here, while t =&gt; t.Name lands on the
        /// Func&lt;Type,string&gt; overload.
        /// </summary>
        public void Mappings(System.Func<System.Type, bool> value)
        {
            typeFilter = value;
        }

        private System.Func<System.Type, bool> typeFilter;


        public System.Func<System.Type, string> NameSelector()
        {
            return nameSelector;
        }

        /// <summary>
        /// Writes nameSelector only. NamespaceSelector and ClassNameSelector take the same delegate
        /// type but are written through ExcludedNamespaces and ClassNameSelector respectively.
        /// </summary>
        public void Mappings(System.Func<System.Type, string> value)
        {
            nameSelector = value;
        }

        private System.Func<System.Type, string> nameSelector;


        public System.Func<System.Type, string> NamespaceSelector()
        {
            return namespaceSelector;
        }

        /// <summary>
        /// With a Func&lt;Type,string&gt; argument this writes namespaceSelector. The
        /// ExcludedNamespaces overload taking Func&lt;Type,IEnumerable&lt;string&gt;&gt; writes
        /// excludedNamespaces instead.
        /// </summary>
        public void ExcludedNamespaces(System.Func<System.Type, string> value)
        {
            namespaceSelector = value;
        }

        private System.Func<System.Type, string> namespaceSelector;


        public System.Func<System.Type, string> ClassNameSelector()
        {
            return classNameSelector;
        }

        public void ClassNameSelector(System.Func<System.Type, string> value)
        {
            classNameSelector = value;
        }

        private System.Func<System.Type, string> classNameSelector;


        public System.Func<
            System.Type,
            System.Collections.Generic.IEnumerable<string>> NamespaceFilters()
        {
            return namespaceFilters;
        }

        /// <summary>
        /// The Mappings overload taking a function that returns a string sequence writes
        /// namespaceFilters.
        /// </summary>
        public void Mappings(System.Func<
            System.Type,
            System.Collections.Generic.IEnumerable<string>> value)
        {
            namespaceFilters = value;
        }

        private System.Func<
            System.Type,
            System.Collections.Generic.IEnumerable<string>> namespaceFilters;


        public System.Func<
            System.Type,
            System.Collections.Generic.IEnumerable<string>> ExcludedNamespaces()
        {
            return excludedNamespaces;
        }

        public void ExcludedNamespaces(System.Func<
            System.Type,
            System.Collections.Generic.IEnumerable<string>> value)
        {
            excludedNamespaces = value;
        }

        private System.Func<
            System.Type,
            System.Collections.Generic.IEnumerable<string>> excludedNamespaces;


        public System.Func<
            System.Type,
            System.Collections.Generic.IEnumerable<ElementMetadata>> Mappings()
        {
            return mappings;
        }

        /// <summary>
        /// Only a function returning ElementMetadata items reaches this overload and sets mappings.
        /// </summary>
        public void Mappings(System.Func<
            System.Type,
            System.Collections.Generic.IEnumerable<ElementMetadata>> value)
        {
            mappings = value;
        }

        private System.Func<
            System.Type,
            System.Collections.Generic.IEnumerable<ElementMetadata>> mappings;


        public System.Func<System.Type, string> OutputPath()
        {
            return outputPath;
        }

        public void OutputPath(System.Func<System.Type, string> value)
        {
            outputPath = value;
        }

        private System.Func<System.Type, string> outputPath;


        public System.Func<System.Type, App.Reflection.Proxies.OutputCasing> OutputKind()
        {
            return outputKind;
        }

        /// <summary>
        /// A function returning OutputCasing selects this overload, which sets outputKind.
        /// </summary>
        public void Mappings(System.Func<System.Type, App.Reflection.Proxies.OutputCasing> value)
        {
            outputKind = value;
        }

        private System.Func<System.Type, App.Reflection.Proxies.OutputCasing> outputKind;
    }
}
