using System;
using App.Reflection.Proxies;

namespace App.Contracts
{
    /// <summary>
    /// One placeholder of a type template and what replaces it: either a type or a nested
    /// template definition. A class despite its name; TemplateConfig derives from it to replace
    /// by name.
    /// </summary>
    internal class IReplacement
    {
        private readonly string m_Placeholder;
        private readonly Type m_Type;
        private readonly IServiceSource m_Definition;

        public IReplacement(string placeholder, Type type)
        {
            m_Placeholder = placeholder;
            m_Type = type;
        }

        public IReplacement(string placeholder, IServiceSource definition)
        {
            m_Placeholder = placeholder;
            m_Definition = definition;
        }

        /// <summary>
        /// The text replaced in the template, e.g. "$type".
        /// </summary>
        public string Placeholder
        {
            get { return m_Placeholder; }
        }

        public string Key
        {
            get { return m_Placeholder; }
        }

        /// <summary>
        /// Null when the placeholder is replaced by a definition.
        /// </summary>
        public Type Type
        {
            get { return m_Type; }
        }

        public Type ReplacementType
        {
            get { return m_Type; }
        }

        public Type TargetType
        {
            get { return m_Type; }
        }

        /// <summary>
        /// Null when the placeholder is replaced by a type.
        /// </summary>
        public IServiceSource Definition
        {
            get { return m_Definition; }
        }

        public IServiceSource Nested
        {
            get { return m_Definition; }
        }

        /// <summary>
        /// The type to import for this replacement: the bound type, or the definition itself when
        /// it is a type; null otherwise.
        /// </summary>
        public Type ResolvedType()
        {
            return m_Type ?? m_Definition as Type;
        }
    }
}
