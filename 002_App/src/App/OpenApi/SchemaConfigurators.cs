/*
 * Concrete configurators, one per kind of schema. Each binds ConfiguratorBase to a schema
 * interface that the class also implements, so every fluent call returns that interface. The extra
 * interfaces listed on each class set the configuration groups a caller holding that schema type
 * can use, and the shared code in ConfiguratorBase acts on the TypeMetadata given to the
 * constructor. Only ValueTypeConfigurator adds members of its own, for string-valued enum members.
 */
using App.Contracts;
using App.Documents;
using App.Reflection.Proxies;

namespace App.OpenApi
{
    /// <summary>
    /// Derives from SimpleConfigurator rather than directly from ConfiguratorBase, and so picks up
    /// that class's interface list.
    /// </summary>
    internal class DefaultEntityConfigurator : SimpleConfigurator<IEntitySchema>, IEntitySchema,
        IScopedOptions<IEntitySchema>, IScopeBuilder<IEntitySchema>, IDefaultsBuilder<IEntitySchema>,
        IAttributeBuilder<IEntitySchema>, IDirectiveBuilder<IEntitySchema>, IFromTypeBuilder<IEntitySchema>,
        IMemberFilterBuilder<IEntitySchema>
    {
        public DefaultEntityConfigurator(TypeMetadata modelBuilder)
            : base(modelBuilder)
        {
        }
    }

    internal class DefaultOwnerConfigurator : ConfiguratorBase<IOwnerSchema>, IOwnerSchema,
        IKeyedOptions<IOwnerSchema>, IKeyBuilder<IOwnerSchema>, IDefaultsBuilder<IOwnerSchema>,
        IAttributeBuilder<IOwnerSchema>, IGroupBuilder<IOwnerSchema>, IFromTypeBuilder<IOwnerSchema>,
        IChainedBuilder<IOwnerSchema>, IMemberFilterBuilder<IOwnerSchema>
    {
        public DefaultOwnerConfigurator(TypeMetadata modelBuilder)
            : base(modelBuilder)
        {
        }
    }

    /// <summary>
    /// The enum schema configurator, which adds two settings for storing member values as strings.
    /// </summary>
    internal class ValueTypeConfigurator : ConfiguratorBase<IEnumSchema>, IEnumSchema,
        IDefaultsBuilder<IEnumSchema>, IAccessorBuilder<IEnumSchema>
    {
        public ValueTypeConfigurator(TypeMetadata modelBuilder)
            : base(modelBuilder)
        {
        }

        /// <summary>
        /// Only switches string values on. No method in these configurators switches them back off.
        /// </summary>
        public IEnumSchema UseExplicitValues()
        {
            modelBuilder.UseStringValues = true;
            return owner;
        }

        /// <summary>
        /// A later value for the same member replaces the earlier one.
        /// </summary>
        public IEnumSchema MapValue(string name, string value)
        {
            // Names are used as keys in EnumStringValues and are not checked against the enum's
            // members here.
            modelBuilder.EnumStringValues[name] = value;
            return owner;
        }
    }

    /// <summary>
    /// Besides the schema interface itself, this exposes only the defaults group.
    /// </summary>
    internal class PrimitiveConfigurator : ConfiguratorBase<IPrimitiveSchema>, IPrimitiveSchema,
        IDefaultsBuilder<IPrimitiveSchema>
    {
        public PrimitiveConfigurator(TypeMetadata modelBuilder)
            : base(modelBuilder)
        {
        }
    }

    internal class ReferenceConfigurator : ConfiguratorBase<IReferenceSchema>, IReferenceSchema,
        IScopedOptions<IReferenceSchema>, IScopeBuilder<IReferenceSchema>, IDefaultsBuilder<IReferenceSchema>,
        IAttributeBuilder<IReferenceSchema>, IDirectiveBuilder<IReferenceSchema>, IFromTypeBuilder<IReferenceSchema>,
        IRuleConfigurator<IReferenceSchema>, IMemberFilterBuilder<IReferenceSchema>
    {
        public ReferenceConfigurator(TypeMetadata modelBuilder)
            : base(modelBuilder)
        {
        }
    }

    internal class CollectionConfigurator : ConfiguratorBase<ICollectionSchema>, ICollectionSchema,
        IKeyedOptions<ICollectionSchema>, IKeyBuilder<ICollectionSchema>, IDefaultsBuilder<ICollectionSchema>,
        IAttributeBuilder<ICollectionSchema>, IGroupBuilder<ICollectionSchema>, IFromTypeBuilder<ICollectionSchema>,
        IRuleConfigurator<ICollectionSchema>, IChainedBuilder<ICollectionSchema>, IMemberFilterBuilder<ICollectionSchema>
    {
        public CollectionConfigurator(TypeMetadata modelBuilder)
            : base(modelBuilder)
        {
        }
    }

    /// <summary>
    /// Bound to ISchemaNode rather than IEnumSchema, so its fluent calls return ISchemaNode.
    /// </summary>
    internal class EnumConfigurator : ConfiguratorBase<ISchemaNode>, ISchemaNode,
        IScopedOptions<ISchemaNode>, IScopeBuilder<ISchemaNode>, IDefaultsBuilder<ISchemaNode>,
        IAttributeBuilder<ISchemaNode>, IDirectiveBuilder<ISchemaNode>, IRuleConfigurator<ISchemaNode>
    {
        public EnumConfigurator(TypeMetadata modelBuilder)
            : base(modelBuilder)
        {
        }
    }

    internal class DictionaryConfigurator : ConfiguratorBase<IDictionarySchema>, IDictionarySchema,
        IKeyedOptions<IDictionarySchema>, IKeyBuilder<IDictionarySchema>, IDefaultsBuilder<IDictionarySchema>,
        IAttributeBuilder<IDictionarySchema>, IGroupBuilder<IDictionarySchema>, IRuleConfigurator<IDictionarySchema>
    {
        public DictionaryConfigurator(TypeMetadata modelBuilder)
            : base(modelBuilder)
        {
        }
    }

    /// <summary>
    /// TSchema here is ExtractionSelector, so fluent calls return that interface.
    /// </summary>
    internal class DerivedConfigurator : ConfiguratorBase<ExtractionSelector>, ExtractionSelector,
        IScopedOptions<ExtractionSelector>, IScopeBuilder<ExtractionSelector>, IDefaultsBuilder<ExtractionSelector>,
        IAttributeBuilder<ExtractionSelector>, IDirectiveBuilder<ExtractionSelector>
    {
        public DerivedConfigurator(TypeMetadata modelBuilder)
            : base(modelBuilder)
        {
        }
    }

    internal class InheritedConfigurator : ConfiguratorBase<IInheritedSchema>, IInheritedSchema,
        IKeyedOptions<IInheritedSchema>, IKeyBuilder<IInheritedSchema>, IDefaultsBuilder<IInheritedSchema>,
        IAttributeBuilder<IInheritedSchema>, IGroupBuilder<IInheritedSchema>
    {
        public InheritedConfigurator(TypeMetadata modelBuilder)
            : base(modelBuilder)
        {
        }
    }
}
