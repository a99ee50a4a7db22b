/*
 * Gives MetadataPropertyBuilder the IPropertyBuilder vocabulary, so TypedPropertyBuilder can reuse
 * these methods and return its own interface. The forwarding methods pass their isArray argument
 * into the isOptional position of the Add methods. WithName, WithAlias and WithFlag do not
 * forward: they look a property up by name on the metadata's class type and write NamedProperties,
 * IncludedProperties or ResolvedProperties directly.
 */
using System;
using System.Reflection;
using App.Contracts;
using App.OpenApi;
using App.Reflection.Proxies;

namespace Builders.Properties
{
    /// <summary>
    /// Adds the IPropertyBuilder method names over MetadataPropertyBuilder. Most With methods forward
    /// directly and return this builder.
    /// </summary>
    internal class NamedPropertyBuilder : MetadataPropertyBuilder, IPropertyBuilder, IParameterRuleBuilder
    {
        public NamedPropertyBuilder(TypeMetadata modelBuilder)
            : base(modelBuilder)
        {
        }

        public IPropertyBuilder WithClrType(Type type, string propertyName, bool? required = null, bool isArray = false)
        {
            // isArray lands in the isOptional parameter and does not change the property type.
            AddProperty(type, propertyName, required, isArray);
            return this;
        }

        public IPropertyBuilder WithColumn(IMetadataBag type, string propertyName, bool? required = null, bool isArray = false)
        {
            AddProperty(type, propertyName, required, isArray);
            return this;
        }

        public IPropertyBuilder WithDefault(Type itemType, string propertyName, bool? required = null, bool isArray = false)
        {
            // Records a List of the item type, not the item type itself.
            AddCollectionProperty(itemType, propertyName, required, isArray);
            return this;
        }

        public IPropertyBuilder WithRelation(Type keyType, Type valueType, string propertyName, bool? required = null, bool isArray = false)
        {
            // Records Dictionary<keyType, valueType> as the property type.
            AddDictionaryProperty(keyType, valueType, propertyName, required, isArray);
            return this;
        }

        public IPropertyBuilder WithDefaultColumn(IMetadataBag itemType, string propertyName, bool? required = null, bool isArray = false)
        {
            base.AddCollectionProperty(itemType, propertyName, required, isArray);
            return this;
        }

        public IPropertyBuilder WithRelationColumns(IMetadataBag keyType, IMetadataBag valueType, string propertyName, bool? required = null, bool isArray = false)
        {
            AddDictionaryProperty(keyType, valueType, propertyName, required, isArray);
            return this;
        }

        public IPropertyBuilder WithMixedRelation(Type keyType, IMetadataBag valueType, string propertyName, bool? required = null, bool isArray = false)
        {
            AddDictionaryProperty(keyType, valueType, propertyName, required, isArray);
            return this;
        }

        public IPropertyBuilder WithIndex(string propertyName, string typeName, bool? required = null, bool isArray = false)
        {
            // The argument order flips here: this method takes the property name first, while
            // AddNamedProperty takes the type name first.
            AddNamedProperty(typeName, propertyName, required, isArray);
            return this;
        }

        public IPropertyBuilder WithIndexOptions(string propertyName, string typeTemplate,
            Action<ExpressionWriter> configure, bool? required = null, bool isArray = false)
        {
            AddTemplatedProperty(propertyName, typeTemplate, configure, required, isArray);
            return this;
        }

        public IPropertyBuilder WithName(string propertyName, string label)
        {
            // Type.GetProperty finds public properties only. A name with no match yields null,
            // which is stored in Info, and several matches throw AmbiguousMatchException.
            PropertyInfo property = modelBuilder.ClassType.GetProperty(propertyName);
            modelBuilder.NamedProperties.Add(new NamedProperty
            {
                Info = property,
                Label = label,
            });
            return this;
        }

        public IPropertyBuilder WithAlias(string propertyName)
        {
            // Uses the same by-name lookup as WithName, so an unmatched name adds null to
            // IncludedProperties.
            PropertyInfo property = modelBuilder.ClassType.GetProperty(propertyName);
            modelBuilder.IncludedProperties.Add(property);
            return this;
        }

        /// <summary>
        /// Adds only a resolution entry and creates no FlaggedProperty. It refers to an existing
        /// property of the class type rather than defining a new one.
        /// </summary>
        public IPropertyBuilder WithFlag(string propertyName, bool required)
        {
            PropertyInfo property = modelBuilder.ClassType.GetProperty(propertyName);
            modelBuilder.ResolvedProperties.Add(new TypedProperty
            {
                Target = required ? ResolutionMode.Required : ResolutionMode.Optional,
                Info = property,
            });
            return this;
        }
    }
}
