/*
 * Declares contracts, as internal interfaces and enums with no bodies, for code that inspects
 * reflected types, assemblies and properties and writes text files from them. IEngineOptions is a
 * mutable settings holder whose lists, delegates and enum values are all reached through plain
 * properties. Most other interfaces expose one or two operations keyed by System.Type,
 * PropertyInfo or a path string. The builder interfaces return either themselves or a covariant
 * T0, so configuration calls chain, and each Configure hands a callback the next builder. Several
 * enums give more than one name to the same number, so those aliases compare equal.
 */
using IObjectTypeReferenceBuilder = App.Reflection.Proxies.IPathSelector;

namespace App.Contracts
{
    /// <summary>
    /// Enum, list and delegate members can each be replaced wholesale through their setters, so any
    /// holder of this interface can swap a whole collection or rule at once.
    /// </summary>
    internal interface IEngineOptions
    {
        SourceKind Host { get; set; }

        bool IsEnabled { get; set; }

        /// <summary>
        /// Nullable&lt;bool&gt; gives three states, with null distinct from false; reading Value
        /// while HasValue is false throws InvalidOperationException, so test HasValue or use
        /// GetValueOrDefault.
        /// </summary>
        global::System.Nullable<bool> ForceOverwrite { get; set; }

        global::System.Collections.Generic.List<global::System.Reflection.Assembly> Assemblies { get; set; }

        string SourceFilePath { get; set; }

        global::System.IO.DirectoryInfo OutputDirectory { get; set; }

        global::System.Collections.Generic.List<NamedEntry> Exports { get; set; }

        global::System.Collections.Generic.List<App.Sync.PathEntry> Imports { get; set; }

        global::System.Collections.Generic.List<NamedEntry> NamespacePatterns { get; set; }

        global::System.Collections.Generic.List<App.Sync.PathEntry> ExcludedImports { get; set; }

        global::System.Collections.Generic.List<App.Sync.PathEntry> Sources { get; set; }

        /// <summary>
        /// Filters holds any number of type predicates, while ExcludeFilter, TypeFilter and
        /// IncludeFilter each hold one; nothing in this contract fixes an order or a way of
        /// combining them.
        /// </summary>
        global::System.Collections.Generic.List<global::System.Func<global::System.Type, bool>> Filters { get; set; }

        global::System.Func<global::System.Type, bool> ExcludeFilter { get; set; }

        global::System.Action<string> Logger { get; set; }

        /// <summary>
        /// default(OutputCasing) is 0, which is Unchanged.
        /// </summary>
        App.Reflection.Proxies.OutputCasing Format { get; set; }

        global::System.Collections.Generic.List<global::System.Type> RequiredTypes { get; set; }

        bool Verbose { get; set; }

        /// <summary>
        /// Set by WithTypesBarrel: an index.ts per folder and a root index.ts are written.
        /// </summary>
        bool TypesBarrel { get; set; }

        global::System.Collections.Generic.List<App.OpenApi.ModelBuilder> Handlers { get; set; }

        /// <summary>
        /// Get-only, so the list reference cannot be replaced through this interface, but entries
        /// can still be added to or removed from the list it returns.
        /// </summary>
        global::System.Collections.Generic.List<string> Names { get; }

        global::System.Action<TypeMappingSet> MappingsCallback { get; set; }

        App.Reflection.Proxies.LoadOrder Writer { get; set; }

        global::System.Collections.Generic.List<App.Reflection.Proxies.TypeRule> Rules { get; set; }

        global::System.Collections.Generic.List<ScanOptions> Aliases { get; set; }

        global::System.Collections.Generic.List<global::System.Type> Types { get; set; }

        global::System.Collections.Generic.List<string> ExcludedTypeNames { get; set; }

        global::System.Func<global::System.Type, bool> TypeFilter { get; set; }

        /// <summary>
        /// Pairs with TypeFilter in the same shape that IConstructorSelector declares, where both
        /// delegates are nullable instead.
        /// </summary>
        global::System.Func<global::System.Type, global::System.Reflection.ConstructorInfo> ConstructorSelector { get; set; }

        global::System.Func<global::System.Type, bool> IncludeFilter { get; set; }

        App.Reflection.Proxies.MatchScope Formatter { get; set; }

        /// <summary>
        /// These take the non-generic INamingContext from EvteNia.TypeScript.Options.Fluent, a
        /// different type from the generic INamingContext in the Contexts namespace.
        /// </summary>
        global::System.Collections.Generic.List<global::System.Func<EvteNia.TypeScript.Options.Fluent.INamingContext, string>> NameRules { get; set; }

        /// <summary>
        /// Same delegate shape as NameRules, kept in separate lists for type names and member
        /// names.
        /// </summary>
        global::System.Collections.Generic.List<global::System.Func<EvteNia.TypeScript.Options.Fluent.INamingContext, string>> TypeNameRules { get; set; }

        global::System.Collections.Generic.List<global::System.Func<EvteNia.TypeScript.Options.Fluent.INamingContext, string>> MemberNameRules { get; set; }
    }
    internal interface ITypeNameFormatter
    {

        /// <summary>
        /// Both members return a path string: one starts from a Type, the other from an explicit
        /// target path and file name.
        /// </summary>
        string ResolveRelativeTypePath(string fromPath, global::System.Type type);

        string BuildRelativePath(string fromPath, string toPath, string fileName);
    }
    internal interface ITypeNameProvider
    {

        string GetIndentation(global::System.Type type);
    }
    internal interface ICounterState
    {

        long Timestamp { get; set; }

        global::System.Collections.Generic.List<GeneratedTypeMapping> TypeMappings { get; set; }
    }
    internal interface IInstanceFactory
    {

        /// <summary>
        /// The arguments array holds nullable elements, and the result is object?, so callers must
        /// handle a null instance.
        /// </summary>
        object? CreateInstance(global::System.Type type, object?[] arguments);
    }
    internal interface IMemberLookup
    {

        PropertyValues CreateArgumentSet(global::System.Type type, int index);
    }
    internal interface IMemberSource
    {

        global::System.Collections.Generic.IEnumerable<App.Reflection.Proxies.TypeDescriptor> GetTypeDescriptors();
    }
    internal interface ITypePredicate
    {

        bool IsExcludedType(global::System.Type type);
    }
    internal interface IOutputWriter
    {

        /// <summary>
        /// force defaults to false. Defaults on interface methods apply only to calls made through
        /// the interface type; an implementing class may declare different defaults that apply when
        /// it is called directly.
        /// </summary>
        void LogInfo(string message, bool force = false);

        void LogWarning(string message, bool force = false);
    }
    internal interface ITypeGraphBuilder
    {

        /// <summary>
        /// Returns a map from a key Type to a collection of Types, built from both the descriptors
        /// and a separate type sequence.
        /// </summary>
        global::System.Collections.Generic.Dictionary<global::System.Type, global::System.Collections.Generic.ICollection<global::System.Type>> BuildDependencyGraph(global::System.Collections.Generic.IEnumerable<App.Reflection.Proxies.TypeDescriptor> descriptors, global::System.Collections.Generic.IEnumerable<global::System.Type> types);
    }
    internal interface ITypeNamer
    {

        /// <summary>
        /// All four name lookups return string?, so each caller must handle a null name.
        /// </summary>
        string? GetFullTypeName(global::System.Type type);

        string? GetDefinitionName(global::System.Type type);

        string? GetAliasedTypeName(global::System.Type type);

        string? GetGenericTypeIndexName(global::System.Type type);

        bool IsTypeRegistered(global::System.Type type);

        void RegisterTypeGroup(global::System.Collections.Generic.IEnumerable<global::System.Type> types);

        void ClearTypeGroups();
    }
    internal interface ITypeRegistrar
    {

        void Register(global::System.Type type, TypeMetadata metadata);
    }
    internal interface ITypeCache
    {

        /// <summary>
        /// Values are object?, so a key present with a null value differs from a missing key; use
        /// TryGetValue or ContainsKey to tell them apart.
        /// </summary>
        global::System.Collections.Generic.Dictionary<global::System.Type, object?> InstanceCache { get; }

        object? Resolve(global::System.Type type, bool create);
    }
    internal interface ITypeLabeler
    {

        string GetOutputPath(global::System.Type type);
    }
    internal interface IOutParamSource
    {

        /// <summary>
        /// As an out parameter, mappings must be assigned by every implementation before it returns
        /// normally, so the caller can read it without initializing it first.
        /// </summary>
        void Generate(out TypeMappingSet mappings);
    }
    internal interface IResettable
    {

        void Start();
    }
    internal interface IMemberConsumer
    {

        /// <summary>
        /// The parameter is nullable, so callers may pass null as well as an empty sequence.
        /// </summary>
        void SyncFiles(global::System.Collections.Generic.IEnumerable<App.Reflection.Proxies.TypeDescriptor>? descriptors);
    }
    internal interface IAssemblyLoader
    {

        /// <summary>
        /// Takes raw assembly bytes rather than a path, as do both IBinaryAssemblyLoader methods.
        /// </summary>
        global::System.Reflection.Assembly LoadAssembly(byte[] bytes);
    }
    internal interface IBinaryAssemblyLoader
    {

        global::System.Reflection.Assembly LoadFromBytes(byte[] bytes);

        global::System.Reflection.Assembly LoadReflectionOnlyFromBytes(byte[] bytes);
    }
    internal interface ITypeListProvider
    {

        global::System.Collections.Generic.List<global::System.Type> Collect();

        global::System.Collections.Generic.List<global::System.Type> GetGeneratedTypes();
    }
    internal interface ITypeIndexNamer
    {

        string Format(global::System.Type type, int index);
    }
    internal interface ITypeMemberQuery
    {

        global::System.Collections.Generic.IEnumerable<MemberSpec> Walk(global::System.Type type);
    }
    internal interface IStringSequenceFilter
    {

        /// <summary>
        /// Returns IEnumerable&lt;string&gt;. If an implementation yields lazily, its work runs
        /// only when the result is enumerated, so a caller that never enumerates it gets nothing
        /// done.
        /// </summary>
        global::System.Collections.Generic.IEnumerable<string> CleanDirectory(string directory, global::System.Collections.Generic.IEnumerable<string> keep);
    }
    internal interface IDescriptorFormatter
    {

        /// <summary>
        /// optional defaults to false when the call goes through this interface.
        /// </summary>
        string FormatSignature(ElementMetadata element, bool includeName, bool optional = false);
    }
    internal interface IMemberFormatter
    {

        string Build(TypeMapping mapping);
    }
    internal interface IMemberListProvider
    {

        global::System.Collections.Generic.List<TypeMapping> CollectItems();
    }
    internal interface ISignatureFormatter
    {

        /// <summary>
        /// elements and mappings are passed as List references, so an implementation can change the
        /// caller's lists.
        /// </summary>
        string BuildImports(string path, global::System.Collections.Generic.List<ElementMetadata> elements, global::System.Collections.Generic.List<TypeMapping> mappings);
    }
    internal interface IPropertyNamer
    {

        string FormatName(global::System.Type type);

        string FormatPropertyName(global::System.Reflection.PropertyInfo property);
    }
    internal interface ITypeFilter
    {

        bool EmitDuplicateGroups(global::System.Type type);
    }
    internal interface ITypeVisitor
    {

        /// <summary>
        /// options is a List reference, so changes an implementation makes are visible to the
        /// caller.
        /// </summary>
        void ApplyConfigurations(global::System.Type type, TypeMetadata metadata, global::System.Collections.Generic.List<ScanOptions> options);
    }
    internal interface ITypeDisplayNamer
    {

        string WriteMembers(global::System.Type type);
    }
    internal interface ITypeKeyProvider
    {

        string WriteDeclaration(global::System.Type type);
    }
    internal interface ITypeAliasProvider
    {

        string ResolvePrefix(global::System.Type type);
    }
    internal interface ITypeSlugProvider
    {

        string ResolveIndexSuffix(global::System.Type type);
    }
    internal interface IFileStore
    {

        void DeleteFile(string path);

        void WriteAllText(string path, string contents);

        void CreateDirectory(string path);

        bool FileExists(string path);

        bool DirectoryExists(string path);

        string ReadText(string path);

        byte[] ReadBytes(string path);

        /// <summary>
        /// ListFiles and ListDirectories return arrays, so the full listing is built before the
        /// caller sees any of it.
        /// </summary>
        string[] ListFiles(string path);

        string[] ListDirectories(string path);

        void DeleteDirectory(string path);
    }
    internal interface INotifier
    {

        void Watch(string path);

        /// <summary>
        /// Handlers are added and removed through methods rather than an event, so whether a
        /// removal takes effect depends on how an implementation matches the delegate it is given.
        /// </summary>
        void AddChanged(global::System.EventHandler handler);

        void RemoveChanged(global::System.EventHandler handler);
    }
}

namespace App.Reflection.Proxies
{
    internal interface IEventSource
    {

        /// <summary>
        /// Hooking process exit is a separate call from adding handlers, and the contract sets no
        /// order between them.
        /// </summary>
        void HookProcessExit();

        void AddExitHandler(global::System.EventHandler handler);

        void RemoveExitHandler(global::System.EventHandler handler);
    }
    internal interface IFlushable
    {

        void ClearCache();

        /// <summary>
        /// Built on first use and kept until ClearCache.
        /// </summary>
        global::System.Collections.Generic.List<App.Contracts.TypeNameParts> GetNameParts();
    }
    internal interface ITypeTitleProvider
    {

        string GenerateAssignments(global::System.Type type);
    }
    internal interface IPropertyLabeler
    {

        string BuildPropertyDeclaration(global::System.Type type, global::System.Reflection.PropertyInfo property);
    }
    internal interface ITypeInfoProvider
    {

        App.Contracts.TypeMetadata ResolveDefinition(global::System.Type type);
    }
    internal interface ITypeDescriptionProvider
    {

        string EmitInterface(global::System.Type type);
    }
    internal interface IPropertyPredicate
    {

        bool ShouldIncludeProperty(global::System.Type type, global::System.Reflection.PropertyInfo property);

        bool ShouldIncludeType(global::System.Type type);
    }
    internal interface IMemberNamer
    {

        string Generate(App.Contracts.TypeMapping mapping);
    }
    internal interface ITypeLabelProvider
    {

        string WriteTypeDeclaration(global::System.Type type);
    }
    internal interface IMemberResolver
    {

        /// <summary>
        /// ITypeMemberResolver uses the same method name with a Type parameter, so a class
        /// implementing both interfaces gets two overloads of CreateGeneratedFile.
        /// </summary>
        TypeDescriptor CreateGeneratedFile(App.Contracts.TypeMapping mapping);
    }
    internal interface ITypeMemberResolver
    {

        TypeDescriptor CreateGeneratedFile(global::System.Type type);
    }
    internal interface ISignatureResolver
    {

        /// <summary>
        /// Returns a pair: a string in Item1 and a Type sequence in Item2;
        /// ISignatureSource.DescribeParameters returns the same shape.
        /// </summary>
        global::System.Tuple<string, global::System.Collections.Generic.IEnumerable<global::System.Type>> BuildSuperCall(global::System.Type type);
    }
    internal interface IParameterProvider
    {

        global::System.Reflection.ParameterInfo[] GetConstructorParameters(global::System.Type type);
    }
    internal interface IOverloadProvider
    {

        global::System.Collections.Generic.IEnumerable<ParameterDescriptor> BuildMembers(global::System.Type type);
    }
    internal interface ISignatureSource
    {

        global::System.Tuple<string, global::System.Collections.Generic.IEnumerable<global::System.Type>> DescribeParameters(global::System.Type type);
    }
    internal interface IPropertyCollection
    {

        void Add(global::System.Reflection.PropertyInfo property);

        bool Contains(global::System.Reflection.PropertyInfo property);

        void Clear();

        global::System.Collections.Generic.IEnumerable<global::System.Reflection.PropertyInfo> Properties { get; }
    }
    /// <summary>
    /// Each method returns IRuleBuilder so calls chain. The named and IMetadataBag forms each come
    /// with either a target string or a callback on IValueBuilder.
    /// </summary>
    internal interface IRuleBuilder
    {

        /// <summary>
        /// target defaults to null, so MapNamedType("X") binds here rather than to the callback
        /// overload.
        /// </summary>
        IRuleBuilder MapNamedType(string name, string? target = null);

        IRuleBuilder MapNamedType(string name, global::System.Action<IValueBuilder> configure);

        IRuleBuilder MapNamedTypes(global::System.Collections.Generic.IEnumerable<string> names);

        IRuleBuilder MapType(IMetadataBag type, string? target = null);

        IRuleBuilder MapType(IMetadataBag type, global::System.Action<IValueBuilder> configure);

        /// <summary>
        /// params lets MapTypes take zero, one or many bags; with no arguments the implementation
        /// receives an empty array, not null.
        /// </summary>
        IRuleBuilder MapTypes(params IMetadataBag[] arguments);
    }
    internal interface IInterfaceRegistrar
    {

        IInterfaceRegistrar AddInterfaces(params App.OpenApi.EmittedMethod[] interfaces);
    }
    internal interface IParameterRuleBuilder
    {

        /// <summary>
        /// optional is a Nullable&lt;bool&gt; defaulting to null, so true, false and unset all
        /// reach the implementation; readOnly defaults to false.
        /// </summary>
        IParameterRuleBuilder AddProperty(global::System.Type type, string name, global::System.Nullable<bool> optional = default, bool readOnly = false);

        IParameterRuleBuilder AddProperty(IMetadataBag type, string name, global::System.Nullable<bool> optional = default, bool readOnly = false);

        IParameterRuleBuilder AddCollectionProperty(global::System.Type itemType, string name, global::System.Nullable<bool> optional = default, bool readOnly = false);

        /// <summary>
        /// Key and value can both be Type, both IMetadataBag, or a Type key with an IMetadataBag
        /// value.
        /// </summary>
        IParameterRuleBuilder AddDictionaryProperty(global::System.Type keyType, global::System.Type valueType, string name, global::System.Nullable<bool> optional = default, bool readOnly = false);

        IParameterRuleBuilder AddCollectionProperty(IMetadataBag itemType, string name, global::System.Nullable<bool> optional = default, bool readOnly = false);

        IParameterRuleBuilder AddDictionaryProperty(IMetadataBag keyType, IMetadataBag valueType, string name, global::System.Nullable<bool> optional = default, bool readOnly = false);

        IParameterRuleBuilder AddDictionaryProperty(global::System.Type keyType, IMetadataBag valueType, string name, global::System.Nullable<bool> optional = default, bool readOnly = false);

        IParameterRuleBuilder AddNamedProperty(string typeName, string name, global::System.Nullable<bool> optional = default, bool readOnly = false);

        IParameterRuleBuilder AddTemplatedProperty(string typeName, string name, global::System.Action<ExpressionWriter> template, global::System.Nullable<bool> optional = default, bool readOnly = false);
    }
    /// <summary>
    /// out T0 makes this interface covariant: an IFromTypeBuilder&lt;Derived&gt; converts
    /// implicitly to IFromTypeBuilder&lt;Base&gt;, which is allowed because T0 appears only as a
    /// return type.
    /// </summary>
    internal interface IFromTypeBuilder<out T0>
    {

        T0 SetType(global::System.Type type);

        T0 SetType(IMetadataBag type);
    }
    internal interface IMemberFilterBuilder<out T0>
    {

        /// <summary>
        /// The single-Configure interfaces differ only in the callback's parameter type. One class
        /// can therefore implement several of them with T0 set to itself and expose one Configure
        /// overload per builder.
        /// </summary>
        T0 Configure(global::System.Action<IDecoratorBuilder> configure);
    }
    internal interface IAttributeBuilder<out T0>
    {

        T0 Configure(global::System.Action<ISourceWriter> configure);
    }
    internal interface IGenericBuilder<out T0>
    {

        T0 Configure(global::System.Action<DeclarationWriter> configure);
    }
    internal interface INameBuilder<out T0>
    {

        T0 SetNames(string name, string? fileName = null, string? folder = null);
    }
    internal interface IConventionBuilder<out T0>
    {

        /// <summary>
        /// IObjectTypeReferenceBuilder is the alias declared at the top of the file, so the
        /// callback receives an IPathSelector.
        /// </summary>
        T0 Configure(global::System.Action<IObjectTypeReferenceBuilder> configure);
    }
    internal interface IAccessorBuilder<out T0>
    {

        T0 Configure(global::System.Action<IIndexedBuilder> configure);
    }
    internal interface IDefaultsBuilder<out T0>
    {

        T0 Configure(global::System.Action<IGenericSelector> configure);
    }
    internal interface IRuleConfigurator<out T0>
    {

        T0 Configure(global::System.Action<IRuleBuilder> configure);
    }
    internal interface IStartable
    {

        void Run();
    }
    internal interface ITypeSource
    {

        global::System.Collections.Generic.IEnumerable<global::System.Type> GetTypes();
    }
    internal interface ICharSet
    {

        /// <summary>
        /// Returns a List, so a caller holding it can change its contents directly;
        /// AddReservedCharacters with no arguments receives an empty array.
        /// </summary>
        global::System.Collections.Generic.List<char> GetReservedCharacters();

        void AddReservedCharacters(params char[] characters);

        void ResetReservedCharacters();
    }
    internal interface ITypeExpander
    {

        global::System.Collections.Generic.List<global::System.Type> CollectRelevantTypes(global::System.Type type);
    }
    internal interface ITypeSelection
    {

        void Collect(global::System.Type type);

        void Clear();

        global::System.Collections.Generic.IEnumerable<global::System.Type> GetCollectedTypes();
    }
    internal interface ITypeCollector
    {

        global::System.Collections.Generic.List<global::System.Type> GetDistinctTypes();
    }
    internal interface ITypeListFormatter
    {

        string BuildImports(global::System.Collections.Generic.List<global::System.Type> types, string path);
    }
    internal interface IInstanceProvider
    {

        object? CreateDefaultValue(global::System.Type type, bool unique);

        void ResetUsedValues();
    }
    internal interface IStringTransform
    {

        string ToKebabCase(string value);

        /// <summary>
        /// The shorter overload takes no lowerCase flag, and the interface does not say which
        /// setting it implies.
        /// </summary>
        string ToKebabCase(string value, bool lowerCase);
    }
    internal interface IConventionResolver
    {

        App.Contracts.ScanFlags CreateValidationResult(OutputCasing casing, string name, string path);
    }
    internal interface IKindResolver
    {

        ConstructorDescriptor BuildConstructor(global::System.Type type);
    }
    internal interface IFilterBuilder
    {

        /// <summary>
        /// Every Add method returns IFilterBuilder for chaining, while SetPredicate returns void
        /// and so ends a chain.
        /// </summary>
        IFilterBuilder AddTypePattern(string pattern);

        IFilterBuilder AddTypeMapping(string source, string target);

        IFilterBuilder AddTypePredicate(global::System.Func<global::System.Type, bool> predicate);

        IFilterBuilder AddTypeRename(string source, string target);

        IFilterBuilder AddNamespacePattern(string pattern);

        IFilterBuilder AddNamespaceMapping(string source, string target);

        IFilterBuilder AddNamespaceRename(string source, string target);

        void SetPredicate(global::System.Func<global::System.Type, bool> predicate);
    }
    internal interface ITypeFilterList
    {

        global::System.Collections.Generic.List<global::System.Type> FilterTypes(global::System.Collections.Generic.List<global::System.Type> types);
    }
    /// <summary>
    /// Public, unlike the internal interfaces around it. Its values run Unchanged 0, Camel 1,
    /// Pascal 2, Equality 3, Base 4 and OnlyActualActions 5.
    /// </summary>
    public enum OutputCasing : int
    {
        Unchanged,
        Camel,
        Pascal,
        Equality,
        Base,
        OnlyActualActions,
        // The file-management builder sets these names and ScanStarter sets CamelCase; the
        // validator and the syncer read the three above.
        Overwrite = Equality,
        UpdateOnly = Base,
        New = OnlyActualActions,
        CamelCase = Equality,
    }
    /// <summary>
    /// First is 1, so default(LoadOrder) is 0 and matches no member; the rest count up to Cached at
    /// 10.
    /// </summary>
    internal enum LoadOrder : int
    {
        First = 1,
        Second,
        Last,
        Visible,
        Validated,
        Modules,
        All,
        Reset,
        NoCache,
        Cached,
    }
    internal interface IConstructorSelector
    {

        /// <summary>
        /// Both delegates are nullable, so an unset selector is a valid state that readers must
        /// test before invoking.
        /// </summary>
        global::System.Func<global::System.Type, bool>? TypePredicate { get; set; }

        global::System.Func<global::System.Type, global::System.Reflection.ConstructorInfo>? ConstructorSelector { get; set; }
    }
    internal enum MatchScope : int
    {
        None,
        Public,
        Internal,
        All,
        unknown,
        any,
        @object,
        never,
    }
    internal interface IMemberOptionsBuilder
    {

        /// <summary>
        /// The four SetConstructorSignatures overloads differ only in the selector's return type,
        /// so a lambda binds by what it returns: t =&gt; "x" picks the string form, and t =&gt;
        /// OutputCasing.Camel picks the OutputCasing form.
        /// </summary>
        IMemberOptionsBuilder SetConstructorSignatures(global::System.Func<global::System.Type, global::System.Collections.Generic.IEnumerable<string>> selector);

        IMemberOptionsBuilder SetFolder(global::System.Func<global::System.Type, global::System.Collections.Generic.IEnumerable<string>> selector);

        IMemberOptionsBuilder SetConstructorSignatures(global::System.Func<global::System.Type, global::System.Collections.Generic.IEnumerable<App.Contracts.ElementMetadata>> selector);

        IMemberOptionsBuilder SetConstructorSignatures(global::System.Func<global::System.Type, string> selector);

        IMemberOptionsBuilder SetFolder(global::System.Func<global::System.Type, string> selector);

        IMemberOptionsBuilder SetExtension(global::System.Func<global::System.Type, string> selector);

        IMemberOptionsBuilder SetSuffix(global::System.Func<global::System.Type, string> selector);

        IMemberOptionsBuilder SetConstructorSignatures(global::System.Func<global::System.Type, OutputCasing> selector);
    }
    internal interface ISequenceCounter
    {

        void Run(int count);
    }
    /// <summary>
    /// Values run Default 0 through NotNull 7. Each alias below reuses an earlier number: Element
    /// is 5 like Optional, Dictionary 4, Primitive 6 and List 7.
    /// </summary>
    internal enum ResolutionMode : int
    {
        Default,
        Strict,
        Lenient,
        Custom,
        Required,
        Optional,
        Nullable,
        NotNull,
        // PropertyFilter reads the modes under these names: an optional property gets no
        // initializer, the others do.
        Element = Optional,
        Dictionary = Required,
        List = NotNull,
        Primitive = Nullable,
    }
    internal interface IResolverSource
    {

        App.Documents.DeclarationSet Context { get; }
    }
    internal interface IServiceSource
    {

        App.Sync.ScriptTypeList Builder { get; }
    }
    internal interface IMetadataBag
    {

        /// <summary>
        /// Extensions has a setter, so the whole dictionary can be swapped, and its values are
        /// object? and may be null.
        /// </summary>
        global::System.Collections.Generic.IDictionary<string, object?> Extensions { get; set; }
    }
    internal interface IFluentTypes<out T0>
    {

        /// <summary>
        /// A single string argument binds to this overload rather than the params form, because C#
        /// prefers a method applicable without expanding params.
        /// </summary>
        T0 AddImport(string name);

        T0 AddImport(string path, params string[] types);

        T0 AddImport(IResolverSource source);

        T0 AddTypeList(string name);

        T0 AddMapping(string name, global::System.Collections.Generic.IEnumerable<IMetadataBag> types);

        T0 AddMapping(string name, global::System.Collections.Generic.IEnumerable<global::System.Type> types);

        T0 AddDefinition(string name, global::System.Action<ExpressionWriter> template);
    }
    internal interface IKindSelector<out T0>
    {

        /// <summary>
        /// Accepts either a literal path string or an OutputCasing value.
        /// </summary>
        T0 SetPath(string path);

        T0 SetPath(OutputCasing casing);
    }
    internal interface IDecoratorBuilder
    {

        /// <summary>
        /// decorators is params, so a call may pass none; a string first argument binds to the
        /// typeName overload.
        /// </summary>
        IDecoratorBuilder Decorate(global::System.Type type, string name, params string[] decorators);

        IDecoratorBuilder Decorate(IMetadataBag type, string name, params string[] decorators);

        IDecoratorBuilder Decorate(string typeName, string name, params string[] decorators);
    }
    internal interface IIndexedBuilder
    {

        IIndexedBuilder AddValue(string name, int value);
    }
    /// <summary>
    /// Binding T0 to IGenericSelector makes SetPath return the same interface, so SetPath and
    /// SetBaseType chain in any order.
    /// </summary>
    internal interface IGenericSelector : IKindSelector<IGenericSelector>
    {

        IGenericSelector SetBaseType(string baseType);
    }
    internal interface IValueBuilder
    {

        IValueBuilder AddProperty(IMetadataBag type);

        IValueBuilder AddProperty(global::System.Type type);

        IValueBuilder AddListProperty(string name, global::System.Nullable<bool> optional = default);

        /// <summary>
        /// optional is a Nullable&lt;bool&gt; defaulting to null here and in AddListProperty; the
        /// Type and IMetadataBag overloads take no name.
        /// </summary>
        IValueBuilder AddProperty(string name, global::System.Nullable<bool> optional = default);
    }
}

namespace App.Documents
{
    internal interface IScopeBuilder<out T0>
    {

        T0 Configure(global::System.Action<App.Reflection.Proxies.IInterfaceRegistrar> configure);
    }
    internal interface IDirectiveBuilder<out T0>
    {

        T0 Configure(global::System.Action<App.Reflection.Proxies.IParameterRuleBuilder> configure);
    }
    /// <summary>
    /// Inherits Configure(Action&lt;IDecoratorBuilder&gt;) returning T0 from IMemberFilterBuilder
    /// and adds SetFlag with the same return type.
    /// </summary>
    internal interface IChainedBuilder<out T0> : App.Reflection.Proxies.IMemberFilterBuilder<T0>
    {

        T0 SetFlag(bool value);
    }
    internal interface IKeyBuilder<out T0>
    {

        T0 SetName(string name);
    }
    internal interface IGroupBuilder<out T0>
    {

        T0 Configure(global::System.Action<App.OpenApi.IPropertyBuilder> configure);
    }
    /// <summary>
    /// T1 carries no variance modifier, so IGenericAccessor&lt;X, A&gt; and IGenericAccessor&lt;X,
    /// B&gt; do not convert into each other even when A derives from B.
    /// </summary>
    internal interface IGenericAccessor<out T0, T1>
    {

        T0 Configure(global::System.Action<Builders.Properties.IEntityPropertyBuilder<T1>> configure);
    }
    /// <summary>
    /// Extends IDisposable, so whoever creates an implementation owns it and should dispose it, for
    /// example with a using block; FetchTextAsync may complete with null.
    /// </summary>
    internal interface IAsyncTextReader : global::System.IDisposable
    {

        global::System.Threading.Tasks.Task<string?> FetchTextAsync(string url);
    }
    internal interface IRecordStore
    {

        /// <summary>
        /// Keyed by string; the contract leaves duplicate and unknown keys to the implementation.
        /// </summary>
        void Register(string key, Operation operation);

        Operation Get(string key);

        /// <summary>
        /// Returns a List, so callers receive a mutable list.
        /// </summary>
        global::System.Collections.Generic.List<Operation> GetAll();
    }
}
