/*
 * A fluent configurator over one TypeMapping. Path and import callbacks each run on a fresh
 * builder that wraps the mapping, SetNames writes the naming fields directly, and every call
 * returns this instance for chaining.
 */
using System;
using App.Contracts;
using App.Documents;
using App.Reflection.Proxies;
using IPathBuilder = App.Reflection.Proxies.IPathSelector;

namespace App.OpenApi
{
    internal class MappingConfigurator : DeclarationSet, IConventionBuilder<DeclarationSet>,
        IGenericBuilder<DeclarationSet>, INameBuilder<DeclarationSet>
    {
        private readonly TypeMapping typeMapping;

        public MappingConfigurator(TypeMapping typeMapping)
        {
            this.typeMapping = typeMapping;
        }

        public DeclarationSet Configure(Action<IPathBuilder> configure)
        {
            var builder = new FilePathBuilder(typeMapping);
            configure(builder);
            return this;
        }

        public DeclarationSet Configure(Action<DeclarationWriter> configure)
        {
            var builder = new FileImportBuilder(typeMapping);
            configure(builder);
            return this;
        }

        /// <summary>
        /// A null prefix falls back to the mapping's Name and a null suffix to its Label. An empty
        /// string is kept as given.
        /// </summary>
        public DeclarationSet SetNames(string name, string prefix = null, string suffix = null)
        {
            typeMapping.Alias = name;
            typeMapping.Prefix = prefix ?? typeMapping.Name;
            typeMapping.Suffix = suffix ?? typeMapping.Label;
            return this;
        }
    }
}
