using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Contracts
{
    /// <summary>
    /// One piece of script text for a generated file and the types it refers to. The text is a
    /// pattern whose "{0}", "{1}"... slots are filled with the names of the types, in order; the
    /// types are also what the file imports.
    /// </summary>
    internal class ElementMetadata
    {
        private string m_Content;

        private List<Type> m_Types = new List<Type>();

        public ElementMetadata()
        {
        }

        /// <summary>
        /// A null sequence gives an empty type list.
        /// </summary>
        public ElementMetadata(string name, IEnumerable<Type> types)
        {
            m_Content = name;
            m_Types = types?.ToList() ?? new List<Type>();
        }

        /// <summary>
        /// Name, Content, Text, Code and Pattern are one value under the names its writers and
        /// readers use.
        /// </summary>
        public string Name
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public string Content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public string Text
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public string Code
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public string Pattern
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        /// <summary>
        /// Types, TypeArguments and ImportedModelsOrConstructors are one list under the names its
        /// writers and readers use.
        /// </summary>
        public List<Type> Types
        {
            get { return m_Types; }
            set { m_Types = value; }
        }

        public List<Type> TypeArguments
        {
            get { return m_Types; }
            set { m_Types = value; }
        }

        public List<Type> ImportedModelsOrConstructors
        {
            get { return m_Types; }
            set { m_Types = value; }
        }
    }
}
