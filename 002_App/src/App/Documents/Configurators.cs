/*
 * Fluent configurators that write schema settings into one shared TypeMetadata instance.
 * ConfiguratorBase holds that instance and also itself cast to the schema interface TSchema. Every
 * setter and Configure call returns that cast, so calls chain on the schema interface. Each
 * Configure overload creates a new builder over the same TypeMetadata, runs the caller's callback
 * on it synchronously and then drops it, so every effect is left in the TypeMetadata.
 * RelatedConfigurator adds a property builder typed by the entity, and the remaining classes here
 * only fix the type arguments and the interfaces a schema exposes.
 */
using System;
using App.Contracts;
using App.OpenApi;
using App.Reflection.Bindings;
using App.Reflection.Proxies;
using Builders.Properties;

namespace App.Documents
{
    /// <summary>
    /// TSchema is meant to be an interface that the runtime class itself implements, because fluent
    /// calls hand this object back typed as TSchema.
    /// </summary>
    internal class ConfiguratorBase<TSchema> : IKeyBuilder<TSchema>, IMemberFilterBuilder<TSchema>, IChainedBuilder<TSchema>,
        IScopeBuilder<TSchema>, IFromTypeBuilder<TSchema>, IDefaultsBuilder<TSchema>, IAttributeBuilder<TSchema>,
        IGroupBuilder<TSchema>, IRuleConfigurator<TSchema>, IAccessorBuilder<TSchema>, IDirectiveBuilder<TSchema>
        where TSchema : class
    {
        /// <summary>
        /// Holds this instance cast with 'as'. It is null when the runtime class does not implement
        /// TSchema, and then every fluent method returns null.
        /// </summary>
        protected readonly TSchema owner;
        /// <summary>
        /// This is the single metadata node that all setters and nested builders write to. It is
        /// readonly, so one configurator never switches targets.
        /// </summary>
        protected readonly TypeMetadata modelBuilder;

        protected ConfiguratorBase(TypeMetadata modelBuilder)
        {
            owner = this as TSchema;
            this.modelBuilder = modelBuilder;
        }

        /// <summary>
        /// Each Configure overload follows the same pattern: wrap modelBuilder in a new builder,
        /// invoke the callback, and return owner. Only the builder type differs between overloads.
        /// </summary>
        public TSchema Configure(Action<IGenericSelector> configure)
        {
            var builder = new TypeReferenceBuilder(modelBuilder);
            configure(builder);
            return owner;
        }

        public TSchema Configure(Action<ISourceWriter> configure)
        {
            var builder = new ImportBuilder(modelBuilder);
            configure(builder);
            return owner;
        }

        public TSchema Configure(Action<IParameterRuleBuilder> configure)
        {
            var builder = new MetadataPropertyBuilder(modelBuilder);
            configure(builder);
            return owner;
        }

        public TSchema Configure(Action<IPropertyBuilder> configure)
        {
            var builder = new NamedPropertyBuilder(modelBuilder);
            configure(builder);
            return owner;
        }

        /// <summary>
        /// This overwrites any earlier SourceType, so the last SetType call wins.
        /// </summary>
        public TSchema SetType(Type type)
        {
            modelBuilder.SourceType = type;
            return owner;
        }

        /// <summary>
        /// Only a BindingContext is accepted, and any other IMetadataBag implementation fails this
        /// cast with InvalidCastException. The class type of its type node becomes the SourceType.
        /// </summary>
        public TSchema SetType(IMetadataBag type)
        {
            WrappedType classType = ((BindingContext)type).GetTypeNode().ClassType;
            modelBuilder.SourceType = classType;
            return owner;
        }

        public TSchema Configure(Action<IRuleBuilder> configure)
        {
            var builder = new EntityTypeBuilder(modelBuilder);
            configure(builder);
            return owner;
        }

        public TSchema Configure(Action<IIndexedBuilder> configure)
        {
            var builder = new EnumMemberBuilder(modelBuilder);
            configure(builder);
            return owner;
        }

        public TSchema Configure(Action<IInterfaceRegistrar> configure)
        {
            var builder = new InterfaceBuilder(modelBuilder);
            configure(builder);
            return owner;
        }

        public TSchema SetName(string name)
        {
            modelBuilder.Name = name;
            return owner;
        }

        public TSchema Configure(Action<IDecoratorBuilder> configure)
        {
            var builder = new DecoratorBuilder(modelBuilder);
            configure(builder);
            return owner;
        }

        public TSchema SetFlag(bool flag)
        {
            modelBuilder.IsFlagged = flag;
            return owner;
        }
    }

    /// <summary>
    /// Adds the one Configure overload that needs the entity type, so callers can select members of
    /// TEntity by lambda.
    /// </summary>
    internal class RelatedConfigurator<TSchema, TEntity> : ConfiguratorBase<TSchema>, IGenericAccessor<TSchema, TEntity>
        where TSchema : class
    {
        protected RelatedConfigurator(TypeMetadata modelBuilder)
            : base(modelBuilder)
        {
        }

        public TSchema Configure(Action<IEntityPropertyBuilder<TEntity>> configure)
        {
            var builder = new TypedPropertyBuilder<TEntity>(modelBuilder);
            configure(builder);
            return owner;
        }
    }

    /// <summary>
    /// Declares no members of its own and only widens the interface list for the schemas that
    /// derive from it.
    /// </summary>
    internal class SimpleConfigurator<TSchema> : ConfiguratorBase<TSchema>, IScopedOptions<TSchema>, IScopeBuilder<TSchema>,
        IDefaultsBuilder<TSchema>, IAttributeBuilder<TSchema>, IDirectiveBuilder<TSchema>, IKeyedOptions<TSchema>,
        IKeyBuilder<TSchema>, IGroupBuilder<TSchema>
        where TSchema : class
    {
        protected SimpleConfigurator(TypeMetadata modelBuilder)
            : base(modelBuilder)
        {
        }
    }

    /// <summary>
    /// TSchema is bound to IOwnedCollectionSchema&lt;TEntity&gt;, which this class implements, so
    /// owner is this instance typed as that schema.
    /// </summary>
    internal class OwnedCollectionConfigurator<TEntity> : RelatedConfigurator<IOwnedCollectionSchema<TEntity>, TEntity>,
        IOwnedCollectionSchema<TEntity>,
        IRelatedSchema<IOwnedCollectionSchema<TEntity>, TEntity>,
        IKeyBuilder<IOwnedCollectionSchema<TEntity>>,
        IDefaultsBuilder<IOwnedCollectionSchema<TEntity>>,
        IAttributeBuilder<IOwnedCollectionSchema<TEntity>>,
        IGenericAccessor<IOwnedCollectionSchema<TEntity>, TEntity>,
        IFromTypeBuilder<IOwnedCollectionSchema<TEntity>>,
        IChainedBuilder<IOwnedCollectionSchema<TEntity>>,
        IMemberFilterBuilder<IOwnedCollectionSchema<TEntity>>
    {
        public OwnedCollectionConfigurator(TypeMetadata modelBuilder)
            : base(modelBuilder)
        {
        }
    }

    /// <summary>
    /// Goes through GenericRelationConfigurator, whose constraint requires the schema interface to
    /// be an IRelatedSchema over the same TEntity.
    /// </summary>
    internal class OptionalCollectionConfigurator<TEntity> : GenericRelationConfigurator<IOptionalCollectionSchema<TEntity>, TEntity>,
        IOptionalCollectionSchema<TEntity>,
        IRelatedSchema<IOptionalCollectionSchema<TEntity>, TEntity>,
        IKeyBuilder<IOptionalCollectionSchema<TEntity>>,
        IDefaultsBuilder<IOptionalCollectionSchema<TEntity>>,
        IAttributeBuilder<IOptionalCollectionSchema<TEntity>>,
        IGenericAccessor<IOptionalCollectionSchema<TEntity>, TEntity>
    {
        public OptionalCollectionConfigurator(TypeMetadata modelBuilder)
            : base(modelBuilder)
        {
        }
    }

    /// <summary>
    /// Adds only the compile-time constraint that TSchema is a related schema over TEntity. Its
    /// behaviour is inherited unchanged.
    /// </summary>
    internal class GenericRelationConfigurator<TSchema, TEntity> : RelatedConfigurator<TSchema, TEntity>
        where TSchema : class, IRelatedSchema<TSchema, TEntity>
    {
        protected GenericRelationConfigurator(TypeMetadata modelBuilder)
            : base(modelBuilder)
        {
        }
    }
}
