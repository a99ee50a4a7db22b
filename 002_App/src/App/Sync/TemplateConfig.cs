/*
 * Pairs the IReplacement base, built from the content and typeof(string), with a template string
 * and a list of custom resolver sources.
 */
using System.Collections.Generic;
using App.Contracts;
using App.Reflection.Proxies;

namespace App.Sync
{
    internal class TemplateConfig : IReplacement
    {
        private string m_TypeScriptServiceName;

        private List<IResolverSource> m_CustomFiles;
        public string Template
        {
            get { return m_TypeScriptServiceName; }
            set { m_TypeScriptServiceName = value; }
        }

        public List<IResolverSource> CustomFiles
        {
            get { return m_CustomFiles; }
            set { m_CustomFiles = value; }
        }

        public TemplateConfig(string content, string typeScriptServiceName, params IResolverSource[] customFiles) : base(content, typeof(string))
        {
            Template = typeScriptServiceName;
            // A null params array gives an empty list. Otherwise the list is a copy, so later
            // changes to the passed array do not reach it.
            CustomFiles = customFiles != null ? new List<IResolverSource>(customFiles) : new List<IResolverSource>();
        }
    }
}
