/*
 * Bundles what is known about one schema property and derives flags from it: the raw name, a
 * quoted form of it, its schema Section, the parent's set of required names, and shared
 * registration and naming objects. Create is the factory, and it computes TypeName through the
 * naming resolver before it fills the other fields. Every derived flag reads through
 * null-conditional access, so a missing Schema or RequiredNames set yields false instead of
 * throwing.
 */
using System.Collections.Generic;
using App.Documents;
using App.Reflection.Proxies;

namespace Abstractions
{
    internal class PropertyModel
    {
        private IParameterRuleBuilder _definition;
        private string _name;
        private string _typeName;
        private Section _schema;
        private HashSet<string> _requiredNames;
        private ComponentsModel _registration;
        private IAliasResolver _naming;

        public IParameterRuleBuilder Definition
        {
            get { return _definition; }
            set { _definition = value; }
        }
        
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        
        public string TypeName
        {
            get { return _typeName; }
            set { _typeName = value; }
        }
        
        public Section Schema
        {
            get { return _schema; }
            set { _schema = value; }
        }
        
        public HashSet<string> RequiredNames
        {
            get { return _requiredNames; }
            set { _requiredNames = value; }
        }
        
        public ComponentsModel Registration
        {
            get { return _registration; }
            set { _registration = value; }
        }
        
        public IAliasResolver Naming
        {
            get { return _naming; }
            set { _naming = value; }
        }

        /// <summary>
        /// A name listed in RequiredNames wins; otherwise the schema's own IsRequired decides. With
        /// both RequiredNames and Schema null the property counts as optional.
        /// </summary>
        public bool IsRequired
        {
            get
            {
                if (!(RequiredNames?.Contains(Name) ?? false))
                {
                    return Schema?.IsRequired ?? false;
                }
                return true;
            }
        }

        public bool IsOptional
        {
            get { return !IsRequired; }
        }

        /// <summary>
        /// The next three flags each read a different Schema property (IsNullable, IsArray,
        /// IsDictionary), and each gives false when Schema is null.
        /// </summary>
        public bool IsDeprecated
        {
            get { return Schema?.IsNullable ?? false; }
        }

        public bool IsReadOnly
        {
            get { return Schema?.IsArray ?? false; }
        }

        public bool IsWriteOnly
        {
            get { return Schema?.IsDictionary ?? false; }
        }

        /// <summary>
        /// naming must not be null, because QuotePropertyName is called on it first; the HashSet
        /// reference is stored as passed, so later changes to that set change IsRequired.
        /// </summary>
        public static PropertyModel Create(IParameterRuleBuilder definition, string name, Section schema, HashSet<string> requiredNames, ComponentsModel registration, IAliasResolver naming)
        {
            string typeName = naming.QuotePropertyName(name);
            return new PropertyModel
            {
                Definition = definition,
                Name = name,
                TypeName = typeName,
                Schema = schema,
                RequiredNames = requiredNames,
                Registration = registration,
                Naming = naming
            };
        }
    }
}
