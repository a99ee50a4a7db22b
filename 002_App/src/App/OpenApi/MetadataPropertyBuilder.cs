/*
 * Records property definitions on a TypeMetadata. Typed properties become DerivedProperty entries
 * in FlaggedProperties, properties known only by type name become ForeignKeyModel entries in
 * BoundProperties, and template properties become CollectionModel entries in MappedTypes. When a
 * required flag is given, the property also gets a TypedProperty entry in ResolvedProperties
 * marked Required or Optional. Overloads taking IMetadataBag, collection or dictionary arguments
 * convert their input to a Type and funnel into AddProperty, so resolution against AllTypes
 * happens in one place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Contracts;
using App.Reflection.Bindings;
using App.Reflection.Proxies;
using TypeExtensions = App.Reflection.Proxies.TypeExtensions;

namespace App.OpenApi
{
    internal class MetadataPropertyBuilder : IParameterRuleBuilder
    {
        /// <summary>
        /// This field is shared with subclasses, which also write to it directly.
        /// </summary>
        protected readonly TypeMetadata modelBuilder;

        public MetadataPropertyBuilder(TypeMetadata modelBuilder)
        {
            this.modelBuilder = modelBuilder;
        }

        /// <summary>
        /// required has three states: null records no resolution entry, true records Required, and
        /// false records Optional. isOptional is a separate flag that is stored only on the
        /// FlaggedProperty.
        /// </summary>
        public IParameterRuleBuilder AddProperty(Type type, string propertyName, bool? required = null, bool isOptional = false)
        {
            // Prefers the class type of a known model type equivalent to the argument.
            // SingleOrDefault throws when more than one entry matches.
            Type resolvedType = modelBuilder.AllTypes
                .SingleOrDefault(t => TypeExtensions.IsEquivalentTo(t.ClassType, type))?.ClassType ?? type;

            var property = new DerivedProperty(modelBuilder.ClassType, resolvedType, propertyName);
            modelBuilder.FlaggedProperties.Add(new FlaggedProperty
            {
                Info = property,
                IsOptional = isOptional,
            });

            if (required.HasValue)
            {
                modelBuilder.ResolvedProperties.Add(new TypedProperty
                {
                    Target = required.Value ? ResolutionMode.Required : ResolutionMode.Optional,
                    Info = property,
                });
            }

            return this;
        }

        /// <summary>
        /// Always records a resolution entry with the given mode, and leaves IsOptional at its
        /// default on the FlaggedProperty.
        /// </summary>
        public IParameterRuleBuilder AddPropertyWithOption(Type type, string propertyName, ResolutionMode mode)
        {
            Type resolvedType = modelBuilder.AllTypes
                .SingleOrDefault(t => TypeExtensions.IsEquivalentTo(t.ClassType, type))?.ClassType ?? type;

            var property = new DerivedProperty(modelBuilder.ClassType, resolvedType, propertyName);
            modelBuilder.FlaggedProperties.Add(new FlaggedProperty { Info = property });
            modelBuilder.ResolvedProperties.Add(new TypedProperty
            {
                Target = mode,
                Info = property,
            });

            return this;
        }

        public IParameterRuleBuilder AddProperty(IMetadataBag type, string propertyName, bool? required = null, bool isOptional = false)
        {
            // Any IMetadataBag that is not a BindingContext fails this cast.
            Type classType = ((BindingContext)type).GetTypeNode().ClassType;
            return AddProperty(classType, propertyName, required, isOptional);
        }

        public IParameterRuleBuilder AddPropertyWithOption(IMetadataBag type, string propertyName, ResolutionMode mode)
        {
            Type classType = ((BindingContext)type).GetTypeNode().ClassType;
            return AddPropertyWithOption(classType, propertyName, mode);
        }

        public IParameterRuleBuilder AddCollectionProperty(Type itemType, string propertyName, bool? required = null, bool isOptional = false)
        {
            // Wraps the item type, so an item type of int becomes List<int>. That constructed type
            // is then resolved against AllTypes like any other type.
            Type listType = typeof(List<>).MakeGenericType(itemType);
            AddProperty(listType, propertyName, required, isOptional);
            return this;
        }

        public IParameterRuleBuilder AddDictionaryProperty(Type keyType, Type valueType, string propertyName, bool? required = null, bool isOptional = false)
        {
            // A key of string and a value of int, for example, give Dictionary<string, int>.
            Type dictionaryType = typeof(Dictionary<,>).MakeGenericType(keyType, valueType);
            AddProperty(dictionaryType, propertyName, required, isOptional);
            return this;
        }

        public IParameterRuleBuilder AddCollectionProperty(IMetadataBag itemType, string propertyName, bool? required = null, bool isOptional = false)
        {
            Type classType = ((BindingContext)itemType).GetTypeNode().ClassType;
            AddCollectionProperty(classType, propertyName, required, isOptional);
            return this;
        }

        public IParameterRuleBuilder AddDictionaryProperty(IMetadataBag keyType, IMetadataBag valueType, string propertyName, bool? required = null, bool isOptional = false)
        {
            Type keyClassType = ((BindingContext)keyType).GetTypeNode().ClassType;
            Type valueClassType = ((BindingContext)valueType).GetTypeNode().ClassType;
            AddDictionaryProperty(keyClassType, valueClassType, propertyName, required, isOptional);
            return this;
        }

        public IParameterRuleBuilder AddDictionaryProperty(Type keyType, IMetadataBag valueType, string propertyName, bool? required = null, bool isOptional = false)
        {
            Type valueClassType = ((BindingContext)valueType).GetTypeNode().ClassType;
            AddDictionaryProperty(keyType, valueClassType, propertyName, required, isOptional);
            return this;
        }

        /// <summary>
        /// Used when only a type name is known. Nothing is resolved against AllTypes, and the entry
        /// goes to BoundProperties rather than FlaggedProperties. required is passed into the model
        /// and also decides whether a resolution entry is added.
        /// </summary>
        public IParameterRuleBuilder AddNamedProperty(string typeName, string propertyName, bool? required = null, bool isOptional = false)
        {
            var model = new ForeignKeyModel(modelBuilder.ClassType, propertyName, typeName, required);
            modelBuilder.BoundProperties.Add(new PropertyBinding
            {
                Info = model,
                Name = propertyName,
                IsOptional = isOptional,
            });

            if (required.HasValue)
            {
                modelBuilder.ResolvedProperties.Add(new TypedProperty
                {
                    Target = required.Value ? ResolutionMode.Required : ResolutionMode.Optional,
                    Info = model,
                });
            }

            return this;
        }

        public IParameterRuleBuilder AddTemplatedProperty(string propertyName, string typeTemplate,
            Action<ExpressionWriter> configure, bool? required = null, bool isOptional = false)
        {
            // All three checks run before the callback is invoked, so invalid input leaves the
            // metadata untouched.
            if (string.IsNullOrWhiteSpace(propertyName))
                throw new ArgumentException("Property name cannot be null or empty", nameof(propertyName));
            if (string.IsNullOrWhiteSpace(typeTemplate))
                throw new ArgumentException("Type template cannot be null or empty", nameof(typeTemplate));
            if (configure == null)
                throw new ArgumentNullException(nameof(configure));

            var collector = new PlaceholderCollector();
            configure(collector);

            // Keeps only placeholders whose text occurs in the template, using an ordinal,
            // case-sensitive substring search, and preserves their registration order. For the
            // template Map<TKey, TValue> with placeholders TKey, TValue and TOther, TOther is
            // dropped without error.
            List<IReplacement> usedPlaceholders = collector.Placeholders()
                .Where(p => typeTemplate.IndexOf(p.Placeholder, StringComparison.Ordinal) >= 0)
                .ToList();

            var model = new CollectionModel(modelBuilder.ClassType, propertyName, typeTemplate, usedPlaceholders, required);
            // The template string itself serves as the entry's Name.
            modelBuilder.MappedTypes.Add(new MappedType
            {
                Info = model,
                Name = typeTemplate,
                Items = usedPlaceholders,
                IsOptional = isOptional,
            });

            if (required.HasValue)
            {
                modelBuilder.ResolvedProperties.Add(new TypedProperty
                {
                    Target = required.Value ? ResolutionMode.Required : ResolutionMode.Optional,
                    Info = model,
                });
            }

            return this;
        }
    }
}
