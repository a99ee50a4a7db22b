/*
 * Fills one container with the contract-to-class pairs that a generation run resolves its parts
 * from. ProviderBootstrap.Start creates the container, adds the options object, calls
 * RegisterServices, and then resolves IStartable and runs it. This registration therefore happens
 * on every fresh container, between those two steps. ServiceProvider here is an alias for
 * Abstractions.ServiceContainer, so Add and Get are that container's methods.
 */
using ServiceProvider = Abstractions.ServiceContainer;
using App.OpenApi;
using App.Reflection.Proxies;
using App.Sync;

namespace App.Contracts
{
 /// <summary>
 /// Holds no state of its own and writes only into the container it is handed. Calling it twice on
 /// one container repeats every binding, and what that does depends on the container.
 /// </summary>
 internal static class ServiceRegistry
 {
  /// <summary>
  /// Binds each contract to one implementation in a single container. The run is resolved through
  /// IStartable, which maps to GenerationRunner, so that binding must stay for
  /// ProviderBootstrap.Start to work. Each class is bound to one interface, so merging two of
  /// them changes which contract gets which class. IEngineOptions is not bound here; the caller adds it
  /// before calling this method, and anything that resolves options depends on that order.
  /// </summary>
  public static void RegisterServices(ServiceProvider serviceProvider)
  {
   // The first type argument is the contract and the second is the class. ProviderBootstrap
   // resolves by the contract, as in Get<IStartable>, so callers ask for IMemberConsumer and
   // receive whatever class is named here.
   serviceProvider.Add<IMemberConsumer, FileSyncer>();
   serviceProvider.Add<ITypeListProvider, TypeCollector>();
   // Contract and class names do not follow one pattern; for example, ITypeKeyProvider resolves to
   // InterfaceWriter. To find which class serves a contract, search this list rather than matching
   // names.
   serviceProvider.Add<ITypeKeyProvider, InterfaceWriter>();
   serviceProvider.Add<ITypeListFormatter, ImportGenerator>();
   serviceProvider.Add<ITypeNamer, TypeNameResolver>();
   serviceProvider.Add<ITypeLabeler, OutputPathBuilder>();
   serviceProvider.Add<ITypeLabelProvider, TypeDeclarationWriter>();
   serviceProvider.Add<ITypeMemberResolver, TypeFileInfoBuilder>();
   serviceProvider.Add<IPropertyLabeler, PropertyEmitter>();
   serviceProvider.Add<ITypeExpander, RelatedTypeResolver>();
   serviceProvider.Add<ITypeNameFormatter, RelativePathResolver>();
   serviceProvider.Add<IFileStore, FileSystem>();
   serviceProvider.Add<ITypeSelection, CollectedTypeSet>();
   serviceProvider.Add<ICharSet, ReservedCharacterSet>();
   serviceProvider.Add<INotifier, FileWatcher>();
   serviceProvider.Add<ITypeNameBuilder, TypeNameBuilder>();
   serviceProvider.Add<IPropertyPredicate, PropertyFilter>();
   serviceProvider.Add<ITypeIndexNamer, GenericTypeNameFormatter>();
   serviceProvider.Add<ITypeMemberQuery, TypeHierarchyWalker>();
   serviceProvider.Add<IStringSequenceFilter, FileCleaner>();
   serviceProvider.Add<IOutputWriter, Logger>();
   serviceProvider.Add<IStringTransform, KebabCaseConverter>();
   serviceProvider.Add<IPropertyNamer, TypeNameFormatter>();
   serviceProvider.Add<INameFormatter, PropertyNameFormatter>();
   serviceProvider.Add<ISequenceCounter, WatchModeRunner>();
   // These are two separate loader contracts bound to different classes. A consumer asking for
   // IAssemblyLoader and one asking for IBinaryAssemblyLoader get different implementations.
   serviceProvider.Add<IAssemblyLoader, FallbackAssemblyLoader>();
   serviceProvider.Add<IBinaryAssemblyLoader, DefaultAssemblyLoader>();
   serviceProvider.Add<IEventSource, ProcessExitHook>();
   serviceProvider.Add<ITypeAliasProvider, PrefixResolver>();
   serviceProvider.Add<ITypeSlugProvider, IndexSuffixResolver>();
   serviceProvider.Add<IFlushable, LazyEntryProvider>();
   serviceProvider.Add<ITypeSource, TypeSource>();
   serviceProvider.Add<ITypeInfoProvider, TypeDefinitionResolver>();
   serviceProvider.Add<ITypeVisitor, ConfigurationApplier>();
   serviceProvider.Add<ITypeRegistrar, TypeRegistrar>();
   serviceProvider.Add<IDescriptorFormatter, MethodSignatureFormatter>();
   serviceProvider.Add<ICounterState, ScanResult>();
   serviceProvider.Add<IConventionResolver, CharacterSetValidator>();
   serviceProvider.Add<IStartable, GenerationRunner>();
   serviceProvider.Add<ITypeGraphBuilder, DependencyGraphBuilder>();
   serviceProvider.Add<IMemberSource, TypeDescriptorSource>();
   serviceProvider.Add<ITypeFilterList, TypeFilter>();
   serviceProvider.Add<IKindResolver, ConstructorDescriptorBuilder>();
   serviceProvider.Add<ITypePredicate, ExcludedTypeChecker>();
   serviceProvider.Add<ITypeCache, DefaultValueFactory>();
   serviceProvider.Add<IParameterProvider, ConstructorParameterProvider>();
   serviceProvider.Add<IInstanceProvider, SampleValueProvider>();
   serviceProvider.Add<ITypeTitleProvider, ConstructorBodyGenerator>();
   serviceProvider.Add<IInstanceFactory, InstanceActivator>();
   serviceProvider.Add<ISignatureResolver, SuperCallBuilder>();
   serviceProvider.Add<IPropertyCollection, PropertyCollector>();
   serviceProvider.Add<ITypeNameProvider, IndentationProvider>();
   serviceProvider.Add<ISignatureSource, ParameterFormatter>();
   serviceProvider.Add<IMemberLookup, ParameterSetResolver>();
   serviceProvider.Add<IOverloadProvider, MemberBuilder>();
   serviceProvider.Add<ICompletionNotifier, ElapsedTimer>();
   serviceProvider.Add<ITypeDisplayNamer, MemberWriter>();
   serviceProvider.Add<ITypeDescriptionProvider, InterfaceEmitter>();
   serviceProvider.Add<ITypeCollector, DistinctTypeProvider>();
   serviceProvider.Add<IMemberFormatter, DocumentationBuilder>();
   serviceProvider.Add<IMemberResolver, FileInfoBuilder>();
   serviceProvider.Add<IMemberListProvider, AttributeCollector>();
   serviceProvider.Add<IMemberNamer, ItemsBlockBuilder>();
   serviceProvider.Add<ISignatureFormatter, ImportStatementWriter>();
   // A pair appended here becomes resolvable in every run started through ProviderBootstrap,
   // because Start calls this method on each new container.
   serviceProvider.Add<ITypeFilter, TypeGroupEmitter>();
  }
 }
}
