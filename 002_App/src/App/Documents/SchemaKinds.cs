using App.Reflection.Proxies;

namespace App.Documents
{
    /// <summary>
    /// Schemas registered by name can add interfaces and properties of their own.
    /// </summary>
    internal interface IScopedOptions<out T0> : IScopeBuilder<T0>, IDirectiveBuilder<T0>
    {
    }

    /// <summary>
    /// Schemas registered from a type can be renamed and can adjust that type's properties.
    /// </summary>
    internal interface IKeyedOptions<out T0> : IKeyBuilder<T0>, IGroupBuilder<T0>
    {
    }

    /// <summary>
    /// Links a schema to the entity type whose members its property lambdas select.
    /// </summary>
    internal interface IRelatedSchema<out TSchema, TEntity> : IGenericAccessor<TSchema, TEntity>
    {
    }

    /// <summary>
    /// A class known only by name.
    /// </summary>
    internal interface IEntitySchema : IScopedOptions<IEntitySchema>, IScopeBuilder<IEntitySchema>,
        IDefaultsBuilder<IEntitySchema>, IAttributeBuilder<IEntitySchema>, IDirectiveBuilder<IEntitySchema>,
        IFromTypeBuilder<IEntitySchema>, IMemberFilterBuilder<IEntitySchema>
    {
    }

    /// <summary>
    /// A class registered from its type.
    /// </summary>
    internal interface IOwnerSchema : IKeyedOptions<IOwnerSchema>, IKeyBuilder<IOwnerSchema>,
        IDefaultsBuilder<IOwnerSchema>, IAttributeBuilder<IOwnerSchema>, IGroupBuilder<IOwnerSchema>,
        IFromTypeBuilder<IOwnerSchema>, IChainedBuilder<IOwnerSchema>, IMemberFilterBuilder<IOwnerSchema>
    {
    }

    /// <summary>
    /// An enum registered from its type.
    /// </summary>
    internal interface IPrimitiveSchema : IDefaultsBuilder<IPrimitiveSchema>
    {
    }

    /// <summary>
    /// A generic class known only by name.
    /// </summary>
    internal interface IReferenceSchema : IScopedOptions<IReferenceSchema>, IScopeBuilder<IReferenceSchema>,
        IDefaultsBuilder<IReferenceSchema>, IAttributeBuilder<IReferenceSchema>, IDirectiveBuilder<IReferenceSchema>,
        IFromTypeBuilder<IReferenceSchema>, IRuleConfigurator<IReferenceSchema>, IMemberFilterBuilder<IReferenceSchema>
    {
    }

    /// <summary>
    /// A generic class registered from its type definition.
    /// </summary>
    internal interface ICollectionSchema : IKeyedOptions<ICollectionSchema>, IKeyBuilder<ICollectionSchema>,
        IDefaultsBuilder<ICollectionSchema>, IAttributeBuilder<ICollectionSchema>, IGroupBuilder<ICollectionSchema>,
        IFromTypeBuilder<ICollectionSchema>, IRuleConfigurator<ICollectionSchema>, IChainedBuilder<ICollectionSchema>,
        IMemberFilterBuilder<ICollectionSchema>
    {
    }

    /// <summary>
    /// A generic interface known only by name.
    /// </summary>
    internal interface ISchemaNode : IScopedOptions<ISchemaNode>, IScopeBuilder<ISchemaNode>,
        IDefaultsBuilder<ISchemaNode>, IAttributeBuilder<ISchemaNode>, IDirectiveBuilder<ISchemaNode>,
        IRuleConfigurator<ISchemaNode>
    {
    }

    /// <summary>
    /// A generic interface registered from its type definition.
    /// </summary>
    internal interface IDictionarySchema : IKeyedOptions<IDictionarySchema>, IKeyBuilder<IDictionarySchema>,
        IDefaultsBuilder<IDictionarySchema>, IAttributeBuilder<IDictionarySchema>, IGroupBuilder<IDictionarySchema>,
        IRuleConfigurator<IDictionarySchema>
    {
    }

    /// <summary>
    /// An interface known only by name.
    /// </summary>
    internal interface ExtractionSelector : IScopedOptions<ExtractionSelector>, IScopeBuilder<ExtractionSelector>,
        IDefaultsBuilder<ExtractionSelector>, IAttributeBuilder<ExtractionSelector>, IDirectiveBuilder<ExtractionSelector>
    {
    }

    /// <summary>
    /// An interface registered from its type.
    /// </summary>
    internal interface IInheritedSchema : IKeyedOptions<IInheritedSchema>, IKeyBuilder<IInheritedSchema>,
        IDefaultsBuilder<IInheritedSchema>, IAttributeBuilder<IInheritedSchema>, IGroupBuilder<IInheritedSchema>
    {
    }

    /// <summary>
    /// A class registered from the type argument, with member lambdas over it.
    /// </summary>
    internal interface IOwnedCollectionSchema<TEntity> : IRelatedSchema<IOwnedCollectionSchema<TEntity>, TEntity>,
        IKeyBuilder<IOwnedCollectionSchema<TEntity>>, IDefaultsBuilder<IOwnedCollectionSchema<TEntity>>,
        IAttributeBuilder<IOwnedCollectionSchema<TEntity>>, IGenericAccessor<IOwnedCollectionSchema<TEntity>, TEntity>,
        IFromTypeBuilder<IOwnedCollectionSchema<TEntity>>, IChainedBuilder<IOwnedCollectionSchema<TEntity>>,
        IMemberFilterBuilder<IOwnedCollectionSchema<TEntity>>
    {
    }

    /// <summary>
    /// An interface registered from the type argument, with member lambdas over it.
    /// </summary>
    internal interface IOptionalCollectionSchema<TEntity> : IRelatedSchema<IOptionalCollectionSchema<TEntity>, TEntity>,
        IKeyBuilder<IOptionalCollectionSchema<TEntity>>, IDefaultsBuilder<IOptionalCollectionSchema<TEntity>>,
        IAttributeBuilder<IOptionalCollectionSchema<TEntity>>, IGenericAccessor<IOptionalCollectionSchema<TEntity>, TEntity>
    {
    }
}
