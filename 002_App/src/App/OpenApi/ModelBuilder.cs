using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using App.Contracts;
using App.Documents;
using App.Reflection.Bindings;
using App.Reflection.Proxies;
using TypeExtensions = App.Reflection.Proxies.TypeExtensions;
using App.Sync;
using IModelReference = App.OpenApi.EmittedNode;
using IDerivedModelReference = App.OpenApi.EmittedProperty;
using IEntityConfigurator = App.Documents.IEntitySchema;
using IOwnerConfigurator = App.Documents.IOwnerSchema;
using IInheritedConfigurator = App.Documents.IInheritedSchema;
using IDictionaryConfigurator = App.Documents.IDictionarySchema;
using IReferenceConfigurator = App.Documents.IReferenceSchema;
using ICollectionConfigurator = App.Documents.ICollectionSchema;
using IPrimitiveConfigurator = App.Documents.IPrimitiveSchema;

namespace App.OpenApi {

    /// <summary>
    /// Fluent registration of models and output files. Every Add* call appends metadata to the
    /// shared Models or Files lists and returns this for chaining. The out parameters hand back
    /// BindingContext handles around the created metadata.
    /// </summary>
    internal class ModelBuilder : SchemaDefinition {
        public readonly List<TypeMetadata> Models;
        public readonly List<TypeMapping> Files;
        private readonly string _basePath;

        public ModelBuilder(List<TypeMetadata> models, List<TypeMapping> files, string basePath) {
            _basePath = basePath;
            Models = models;
            Files = files;
        }

        public SchemaDefinition AddModel(string name, ref IModelReference model, Action<IEntityConfigurator> builder = null) {
            var metadata = CreateModel(name);
            if (builder != null) {
                builder(new DefaultEntityConfigurator(metadata));
            }
            model = new BindingContext(metadata);
            return this;
        }

        public SchemaDefinition AddFile(string name, Action<IEntityConfigurator> builder = null) {
            var metadata = CreateModel(name);
            if (builder != null) {
                builder(new DefaultEntityConfigurator(metadata));
            }
            return this;
        }

        public SchemaDefinition AddModel(string name, out IModelReference model) {
            var metadata = CreateModel(name);
            model = new BindingContext(metadata);
            return this;
        }

        public SchemaDefinition AddFile(string name, Action<IEntityConfigurator> builder, out IModelReference model) {
            var metadata = CreateModel(name);
            if (builder != null) {
                builder(new DefaultEntityConfigurator(metadata));
            }
            model = new BindingContext(metadata);
            return this;
        }

        public SchemaDefinition AddArrayModel<T0>(Action<IOwnedCollectionSchema<T0>> builder = null) {
            var metadata = CreateModel(null, typeof(T0));
            if (builder != null) {
                builder(new OwnedCollectionConfigurator<T0>(metadata));
            }
            return this;
        }

        public SchemaDefinition AddModel<T0>(out IModelReference model) {
            var metadata = CreateModel(null, typeof(T0));
            model = new BindingContext(metadata);
            return this;
        }

        public SchemaDefinition AddModel<T0>(Action<IOwnedCollectionSchema<T0>> builder, out IModelReference model) {
            var metadata = CreateModel(null, typeof(T0));
            if (builder != null) {
                builder(new OwnedCollectionConfigurator<T0>(metadata));
            }
            model = new BindingContext(metadata);
            return this;
        }

        public SchemaDefinition AddArrayModel(Type type, Action<IOwnerConfigurator> builder = null) {
            var metadata = CreateModel(null, type);
            if (builder != null) {
                builder(new DefaultOwnerConfigurator(metadata));
            }
            return this;
        }

        public SchemaDefinition AddModel(Type type, out IModelReference model) {
            var metadata = CreateModel(null, type);
            model = new BindingContext(metadata);
            return this;
        }

        public SchemaDefinition AddClass(Type type, Action<IOwnerConfigurator> builder, out IModelReference model) {
            var metadata = CreateModel(null, type);
            if (builder != null) {
                builder(new DefaultOwnerConfigurator(metadata));
            }
            model = new BindingContext(metadata);
            return this;
        }

        public SchemaDefinition AddArrayModel(string name, Action<ExtractionSelector> builder = null) {
            var metadata = CreateModel(name);
            metadata.IsInterface = true;
            if (builder != null) {
                builder(new DerivedConfigurator(metadata));
            }
            return this;
        }

        public SchemaDefinition AddArrayModel(string name, out EmittedMethod list) {
            var metadata = CreateModel(name);
            metadata.IsInterface = true;
            list = new BindingContext(metadata);
            return this;
        }

        public SchemaDefinition AddType(string name, Action<ExtractionSelector> builder, out EmittedMethod list) {
            var metadata = CreateModel(name);
            metadata.IsInterface = true;
            if (builder != null) {
                builder(new DerivedConfigurator(metadata));
            }
            list = new BindingContext(metadata);
            return this;
        }

        public SchemaDefinition AddArrayModel<T0>(Action<IOptionalCollectionSchema<T0>> builder = null) {
            var metadata = CreateModel(null, typeof(T0));
            if (builder != null) {
                builder(new OptionalCollectionConfigurator<T0>(metadata));
            }
            return this;
        }

        public SchemaDefinition AddArrayModel<T0>(out EmittedMethod list) {
            var metadata = CreateModel(null, typeof(T0));
            list = new BindingContext(metadata);
            return this;
        }

        public SchemaDefinition AddArrayModel<T0>(Action<IOptionalCollectionSchema<T0>> builder, out EmittedMethod list) {
            var metadata = CreateModel(null, typeof(T0));
            if (builder != null) {
                builder(new OptionalCollectionConfigurator<T0>(metadata));
            }
            list = new BindingContext(metadata);
            return this;
        }

        public SchemaDefinition AddArrayModel(Type type, Action<IInheritedConfigurator> builder = null) {
            var metadata = CreateModel(null, type);
            if (builder != null) {
                builder(new InheritedConfigurator(metadata));
            }
            return this;
        }

        public SchemaDefinition AddArrayModel(Type type, out EmittedMethod list) {
            var metadata = CreateModel(null, type);
            list = new BindingContext(metadata);
            return this;
        }

        public SchemaDefinition AddArrayModel(Type type, Action<IInheritedConfigurator> builder, out EmittedMethod list) {
            var metadata = CreateModel(null, type);
            if (builder != null) {
                builder(new InheritedConfigurator(metadata));
            }
            list = new BindingContext(metadata);
            return this;
        }

        /// <summary>
        /// The model is both a generic type definition and an interface.
        /// </summary>
        public SchemaDefinition AddArrayModel(string name, Action<ISchemaNode> builder = null) {
            var metadata = CreateModel(name);
            metadata.IsGenericTypeDefinitionOverride(true);
            metadata.IsInterface = true;
            if (builder != null) {
                builder(new EnumConfigurator(metadata));
            }
            return this;
        }

        public SchemaDefinition AddNullableArrayModel(string name, out Builders.Properties.SchemaDefinition model) {
            var metadata = CreateModel(name);
            metadata.IsGenericTypeDefinitionOverride(true);
            metadata.IsInterface = true;
            model = new BindingContext(metadata);
            return this;
        }

        public SchemaDefinition CreateInterface(string name, Action<ISchemaNode> builder, out Builders.Properties.SchemaDefinition model) {
            var metadata = CreateModel(name);
            metadata.IsGenericTypeDefinitionOverride(true);
            metadata.IsInterface = true;
            if (builder != null) {
                builder(new EnumConfigurator(metadata));
            }
            model = new BindingContext(metadata);
            return this;
        }

        /// <summary>
        /// Sets three flags before configuration, where the out variant of this overload sets none
        /// of them.
        /// </summary>
        public SchemaDefinition AddArrayModel(Type type, Action<IDictionaryConfigurator> builder = null) {
            var metadata = CreateModel(null, type);
            metadata.IsGenericTypeDefinitionOverride(true);
            metadata.IsGenericTypeOverride(true);
            metadata.IsInterface = true;
            if (builder != null) {
                builder(new DictionaryConfigurator(metadata));
            }
            return this;
        }

        public SchemaDefinition AddNullableArrayModel(Type type, out Builders.Properties.SchemaDefinition model) {
            var metadata = CreateModel(null, type);
            model = new BindingContext(metadata);
            return this;
        }

        public SchemaDefinition AddNullableArrayModel(Type type, Action<IDictionaryConfigurator> builder, out Builders.Properties.SchemaDefinition model) {
            var metadata = CreateModel(null, type);
            if (builder != null) {
                builder(new DictionaryConfigurator(metadata));
            }
            model = new BindingContext(metadata);
            return this;
        }

        public SchemaDefinition AddArrayModel(string name, Action<IReferenceConfigurator> builder = null) {
            var metadata = CreateModel(name);
            metadata.IsGenericTypeDefinitionOverride(true);
            if (builder != null) {
                builder(new ReferenceConfigurator(metadata));
            }
            return this;
        }

        public SchemaDefinition AddOptionalModel(string name, out Builders.Properties.OptionalDefinition model) {
            var metadata = CreateModel(name);
            metadata.IsGenericTypeDefinitionOverride(true);
            model = new BindingContext(metadata);
            return this;
        }

        public SchemaDefinition AddOptionalModel(string name, Action<IReferenceConfigurator> builder, out Builders.Properties.OptionalDefinition model) {
            var metadata = CreateModel(name);
            metadata.IsGenericTypeDefinitionOverride(true);
            if (builder != null) {
                builder(new ReferenceConfigurator(metadata));
            }
            model = new BindingContext(metadata);
            return this;
        }

        public SchemaDefinition AddArrayModel(Type type, Action<ICollectionConfigurator> builder = null) {
            var metadata = CreateModel(null, type);
            metadata.IsGenericTypeDefinitionOverride(true);
            metadata.IsGenericTypeOverride(true);
            if (builder != null) {
                builder(new CollectionConfigurator(metadata));
            }
            return this;
        }

        public SchemaDefinition AddOptionalModel(Type type, out Builders.Properties.OptionalDefinition model) {
            var metadata = CreateModel(null, type);
            model = new BindingContext(metadata);
            return this;
        }

        public SchemaDefinition AddOptionalModel(Type type, Action<ICollectionConfigurator> builder, out Builders.Properties.OptionalDefinition model) {
            var metadata = CreateModel(null, type);
            if (builder != null) {
                builder(new CollectionConfigurator(metadata));
            }
            model = new BindingContext(metadata);
            return this;
        }

        /// <summary>
        /// The cast throws InvalidCastException if model is not a BindingContext. The clone is not
        /// marked as a list, and generic properties are then mapped from source onto it.
        /// </summary>
        public SchemaDefinition AddDerivedModel(Builders.Properties.OptionalDefinition model, IEnumerable<IMetadataBag> types, out IDerivedModelReference result) {
            var source = ((BindingContext)model).GetTypeNode();
            var derived = CloneModel(source, false);
            GenericPropertyMapper.MapGenericProperties(types, source, derived);
            result = new BindingContext(derived);
            return this;
        }

        public SchemaDefinition ResolveDefinition(Builders.Properties.SchemaDefinition model, IEnumerable<IMetadataBag> types, out Builders.Properties.ResolvedDefinition result) {
            var source = ((BindingContext)model).GetTypeNode();
            // The clone is flagged as an interface both through CloneModel and again before
            // generic properties are mapped.
            var derived = CloneModel(source, true);
            derived.IsInterface = true;
            GenericPropertyMapper.MapGenericProperties(types, source, derived);
            result = new BindingContext(derived);
            return this;
        }

        public SchemaDefinition AddArrayModel(string name, Action<IEnumSchema> builder = null) {
            var metadata = CreateModel(name);
            metadata.HasCustomValues = true;
            if (builder != null) {
                builder(new ValueTypeConfigurator(metadata));
            }
            return this;
        }

        public SchemaDefinition AddFlaggedModel(string name, out EmittedClass model) {
            var metadata = CreateModel(name);
            metadata.HasCustomValues = true;
            model = new BindingContext(metadata);
            return this;
        }

        public SchemaDefinition CreateEnum(string name, Action<IEnumSchema> builder, out EmittedClass model) {
            var metadata = CreateModel(name);
            metadata.HasCustomValues = true;
            if (builder != null) {
                builder(new ValueTypeConfigurator(metadata));
            }
            model = new BindingContext(metadata);
            return this;
        }

        /// <summary>
        /// Forwards to the Type overload so generic and non-generic enum registration behave the
        /// same.
        /// </summary>
        public SchemaDefinition AddArrayModel<T0>(Action<IPrimitiveConfigurator> builder = null) where T0 : Enum {
            return AddArrayModel(typeof(T0), builder);
        }

        public SchemaDefinition AddEnumModel<T0>(out EmittedClass model) where T0 : Enum {
            var metadata = CreateModel(null, typeof(T0));
            model = new BindingContext(metadata);
            return this;
        }

        public SchemaDefinition AddEnumModel<T0>(Action<IPrimitiveConfigurator> builder, out EmittedClass model) where T0 : Enum {
            var metadata = CreateModel(null, typeof(T0));
            if (builder != null) {
                builder(new PrimitiveConfigurator(metadata));
            }
            model = new BindingContext(metadata);
            return this;
        }

        public SchemaDefinition AddArrayModel(Type type, Action<IPrimitiveConfigurator> builder = null) {
            var metadata = CreateModel(null, type);
            if (builder != null) {
                builder(new PrimitiveConfigurator(metadata));
            }
            return this;
        }

        public SchemaDefinition AddEnumModel(Type type, out EmittedClass model) {
            var metadata = CreateModel(null, type);
            model = new BindingContext(metadata);
            return this;
        }

        public SchemaDefinition AddEnum(Type type, Action<IPrimitiveConfigurator> builder, out EmittedClass model) {
            var metadata = CreateModel(null, type);
            if (builder != null) {
                builder(new PrimitiveConfigurator(metadata));
            }
            model = new BindingContext(metadata);
            return this;
        }

        /// <summary>
        /// Dispatches each type by kind. The casts on null select among AddArrayModel overloads
        /// that differ only by delegate type. Generic type definitions of interfaces and classes
        /// take the overloads that set the extra generic flags. Structs that are not enums fall
        /// through to a bare CreateModel.
        /// </summary>
        public SchemaDefinition AddTypes(params Type[] types) {
            foreach (var type in types) {
                if (type.IsEnum) {
                    AddArrayModel(type, (Action<IPrimitiveConfigurator>)null);
                } else if (type.IsInterface) {
                    if (type.IsGenericTypeDefinition) AddArrayModel(type, (Action<IDictionaryConfigurator>)null);
                    else AddArrayModel(type, (Action<IInheritedConfigurator>)null);
                } else if (type.IsClass) {
                    if (type.IsGenericTypeDefinition) AddArrayModel(type, (Action<ICollectionConfigurator>)null);
                    else AddArrayModel(type, (Action<IOwnerConfigurator>)null);
                } else {
                    CreateModel(null, type);
                }
            }
            return this;
        }

        /// <summary>
        /// The sequence is enumerated once into an array before registration.
        /// </summary>
        public SchemaDefinition AddTypes(IEnumerable<Type> types) => AddTypes(types.ToArray());

        /// <summary>
        /// Only the public exported types of each assembly are registered, through the same
        /// dispatch as AddTypes.
        /// </summary>
        public SchemaDefinition AddAssemblies(params Assembly[] sourceAssemblies) {
            foreach (var assembly in sourceAssemblies) {
                AddTypes(assembly.ExportedTypes.ToArray());
            }
            return this;
        }

        /// <summary>
        /// Nested scope. It shares the same Models and Files lists, so anything registered inside
        /// lands in the same output. Only the base path differs: it is this builder's path combined
        /// with prefix.
        /// </summary>
        public SchemaDefinition AddDirectory(string prefix, Action<SchemaDefinition> builder) {
            var scope = new ModelBuilder(Models, Files, PathExtensions.CombinePaths(_basePath, prefix));
            if (builder != null) {
                builder(scope);
            }
            return this;
        }

        /// <summary>
        /// The file's name starts as the builder's base path, or an empty string at the root. The
        /// configurator runs before the file is appended to Files.
        /// </summary>
        public SchemaDefinition AddArrayModel(string path, Action<DeclarationSet> builder = null) {
            var file = new TypeMapping(Models);
            file.Label = path;
            file.Name = _basePath ?? string.Empty;
            var configurator = new MappingConfigurator(file);
            if (builder != null)
                builder(configurator);
            Files.Add(file);
            return this;
        }

        /// <summary>
        /// define is invoked without a null check, so passing null throws before the file is added
        /// to Files. The returned ContextArgument wraps both the file and its configurator, and
        /// ImportBuilder.AddImport accepts it.
        /// </summary>
        public SchemaDefinition AddFile(string path, Action<DeclarationSet> define, out IResolverSource model) {
            var file = new TypeMapping(Models);
            file.Label = path;
            file.Name = _basePath ?? string.Empty;
            var configurator = new MappingConfigurator(file);
            define(configurator);
            Files.Add(file);
            model = new ContextArgument(file, configurator);
            return this;
        }

        /// <summary>
        /// The template is built and handed back through model. It is never added to Models or
        /// Files here, so the caller owns it.
        /// </summary>
        public SchemaDefinition Build(Action<SchemaNodeVisitor> builder, out IServiceSource model) {
            // Fails fast, because an unconfigured template is not usable.
            if (builder == null) throw new ArgumentNullException(nameof(builder));
            var template = new TypeTemplateBuilder();
            builder(template);
            model = template.Build();
            return this;
        }

        /// <summary>
        /// Builds a model and appends it to the shared Models list. With no CLR type, an ItemRef
        /// named after the model stands in for the type, and only then is the namespace fixed to
        /// the base path. The ItemRef is linked back to its model through Node before the model is
        /// added, so every model in the list already has that link.
        /// </summary>
        private TypeMetadata CreateModel(string name, Type type = null) {
            var resolved = type ?? new ItemRef(name, null);
            var wrapped = new WrappedType(resolved);
            var model = new TypeMetadata(Models, wrapped);
            model.NamespaceRoot(_basePath);
            model.Name = name;
            model.HasFixedNamespace(type == null);
            if (resolved is ItemRef itemRef) {
                itemRef.Node = model;
            }
            Models.Add(model);
            return model;
        }

        /// <summary>
        /// Copies a registered model into a new one whose type is a fresh ItemRef with the source
        /// type's Name, and appends it to Models. The collections filled by AddRange are new lists
        /// holding the same element references, so later additions to the clone do not show up on
        /// the source.
        /// </summary>
        private TypeMetadata CloneModel(TypeMetadata source, bool list) {
            var itemRef = new ItemRef(source.ClassType.Name, null);
            var typeRef = new WrappedType(itemRef);
            var model = new TypeMetadata(Models, typeRef);
            model.IsInterface = list;
            model.IsGenericTypeOverride(true);
            model.SourceType = source.ClassType;
            model.HasFixedNamespace(true);
            itemRef.Node = model;

            // Casing is copied only when the source value is non-null, so a null on the source
            // leaves the clone's default in place.
            if (source.Casing != null) model.Casing = source.Casing;
            model.Interfaces.AddRange(source.Interfaces);
            model.FlaggedProperties.AddRange(source.FlaggedProperties);
            return model;
        }
    }

    internal class DecoratorBuilder : IDecoratorBuilder {
        private readonly TypeMetadata model;

        public DecoratorBuilder(TypeMetadata model) {
            this.model = model;
        }

        public IDecoratorBuilder Decorate(Type exported, string name, params string[] decorators) {
            AddDecorator(exported, name, decorators);
            return this;
        }

        public IDecoratorBuilder Decorate(IMetadataBag exported, string name, params string[] decorators) {
            AddDecorator(((BindingContext)exported).GetTypeNode().ClassType, name, decorators);
            return this;
        }

        /// <summary>
        /// The string form builds a placeholder model around a new ItemRef named after the export.
        /// Its wrapped type, not a registered model, goes to AddDecorator, so the lookup there
        /// falls back to that type unless an equivalent model is already registered.
        /// </summary>
        public IDecoratorBuilder Decorate(string exported, string name, params string[] decorators) {
            var type = new WrappedType(new ItemRef(exported, string.Empty));
            var placeholder = new TypeMetadata(model.AllTypes, type);
            placeholder.Name = exported;
            placeholder.IsHidden = true;
            AddDecorator(type, name, decorators);
            return this;
        }

        private void AddDecorator(Type exportedType, string name, params string[] decorators) {
            // SingleOrDefault throws if more than one registered model has a type equivalent to
            // exportedType. With no match, exportedType itself is used.
            var iface = model.AllTypes.SingleOrDefault(m => TypeExtensions.IsEquivalentTo(m.ClassType, exportedType))?.ClassType ?? exportedType;
            // A ParameterMetadata entry is added on every call, so decorating the same name twice
            // records two entries.
            model.Constructor.Add(new ParameterMetadata(iface, name, decorators));
            // Only one property per name is created. Later calls with the same name add their
            // decorators but reuse the existing property.
            if (!model.FlaggedProperties.Any(m => m.Info.Name.Equals(name))) {
                var property = new FlaggedProperty();
                property.Info = new DerivedProperty(model.ClassType, iface, name);
                model.FlaggedProperties.Add(property);
            }
        }
    }

    internal class ImportBuilder : ISourceWriter, IFluentTypes<ISourceWriter> {
        private readonly TypeMetadata model;

        public ImportBuilder(TypeMetadata model) {
            this.model = model;
        }

        public ISourceWriter AddImport(string name) {
            model.HeaderLines.Add(name);
            return this;
        }

        /// <summary>
        /// Formats one ES import line, e.g. path "./models" with types "A","B" gives "import { A, B
        /// } from './models';". With no types the braces are left empty.
        /// </summary>
        public ISourceWriter AddImport(string path, params string[] types) {
            var imports = string.Join(", ", types);
            model.HeaderLines.Add($"import {{ {imports} }} from '{path}';");
            return this;
        }

        /// <summary>
        /// Only ContextArgument values from AddFile are accepted. Any other implementation is
        /// rejected with its runtime type name.
        /// </summary>
        public ISourceWriter AddImport(IResolverSource import) {
            if (import == null) throw new ArgumentNullException(nameof(import));
            var file = import as ContextArgument;
            if (file == null) {
                throw new ArgumentException("Expected CustomFile implementation but got " + import.GetType().Name, nameof(import));
            }
            // The binding is added once, so importing the same file repeatedly has no further
            // effect.
            if (!model.TypeMappings.Contains(file.GetBinding())) {
                model.TypeMappings.Add(file.GetBinding());
            }
            return this;
        }

        public ISourceWriter WithName(string import) {
            model.Decorators.Add(import);
            return this;
        }

        public ISourceWriter Include(string path, IEnumerable<Type> types) {
            var list = model.LeadingElements;
            var namespaceImport = new ElementMetadata();
            namespaceImport.Pattern = path;
            namespaceImport.Types = types.ToList();
            list.Add(namespaceImport);
            return this;
        }

        public ISourceWriter Include(string path, IEnumerable<IMetadataBag> types) {
            var namespaceImport = new ElementMetadata();
            namespaceImport.Pattern = path;
            // The cast throws InvalidCastException if any element is not a BindingContext. Each
            // element contributes its model's type.
            namespaceImport.Types = types.Cast<BindingContext>().Select(m => m.GetTypeNode().ClassType).ToList<Type>();
            model.LeadingElements.Add(namespaceImport);
            return this;
        }

        /// <summary>
        /// Unlike the Include overloads, this one writes to Elements, not
        /// LeadingElements, and carries a path with no types.
        /// </summary>
        public ISourceWriter AddTypeList(string path) {
            var namespaceImport = new ElementMetadata();
            namespaceImport.Pattern = path;
            model.Elements.Add(namespaceImport);
            return this;
        }

        public ISourceWriter AddMapping(string path, IEnumerable<IMetadataBag> types) {
            var namespaceImport = new ElementMetadata();
            namespaceImport.Pattern = path;
            namespaceImport.Types = types.Cast<BindingContext>().Select(m => m.GetTypeNode().ClassType).ToList<Type>();
            model.Elements.Add(namespaceImport);
            return this;
        }

        public ISourceWriter AddMapping(string path, IEnumerable<Type> types) {
            var namespaceImport = new ElementMetadata();
            namespaceImport.Pattern = path;
            // Each type is swapped for an equivalent registered model type when one exists, so
            // generated references point at the model.
            namespaceImport.Types = types.Select(ResolveType).ToList();
            model.Elements.Add(namespaceImport);
            return this;
        }

        public ISourceWriter AddDefinition(string path, Action<ExpressionWriter> builder) {
            var collector = new PlaceholderCollector();
            builder(collector);
            var namespaceImport = new ScriptTypeList(path, collector.Placeholders());
            model.Elements.Add(namespaceImport);
            return this;
        }

        /// <summary>
        /// Returns the registered model type equivalent to the given type, or the type itself.
        /// </summary>
        /// <param name="type">Code-gen type.</param>
        private Type ResolveType(Type type) {
            // SingleOrDefault throws when two registered models match the same type.
            return model.AllTypes.SingleOrDefault(m => TypeExtensions.IsEquivalentTo(m.ClassType, type))?.ClassType ?? type;
        }
    }

    internal class FileImportBuilder : DeclarationWriter, IFluentTypes<DeclarationWriter> {
        private readonly TypeMapping file;

        public FileImportBuilder(TypeMapping file) {
            this.file = file;
        }

        public DeclarationWriter AddImport(string line) {
            file.Tags.Add(line);
            return this;
        }

        public DeclarationWriter AddImport(string path, params string[] types) {
            var imports = string.Join(", ", types);
            file.Tags.Add($"import {{ {imports} }} from '{path}';");
            return this;
        }

        public DeclarationWriter AddImport(IResolverSource import) {
            // The direct cast throws InvalidCastException for any other IResolverSource. Unlike
            // ImportBuilder, there is no duplicate check, so repeated imports add repeated
            // entries.
            var o = (ContextArgument)import;
            file.Children.Add(o.GetBinding());
            return this;
        }

        public DeclarationWriter AddTypeList(string line) {
            var namespaceImport = new ElementMetadata();
            namespaceImport.Pattern = line;
            file.Members.Add(namespaceImport);
            return this;
        }

        public DeclarationWriter AddMapping(string path, IEnumerable<IMetadataBag> types) {
            var namespaceImport = new ElementMetadata();
            namespaceImport.Pattern = path;
            namespaceImport.Types = types.Cast<BindingContext>().Select(m => m.GetTypeNode().ClassType).ToList<Type>();
            file.Members.Add(namespaceImport);
            return this;
        }

        public DeclarationWriter AddMapping(string path, IEnumerable<Type> types) {
            var namespaceImport = new ElementMetadata();
            namespaceImport.Pattern = path;
            namespaceImport.Types = types.Select(ResolveType).ToList();
            file.Members.Add(namespaceImport);
            return this;
        }

        public DeclarationWriter AddDefinition(string path, Action<ExpressionWriter> builder) {
            var collector = new PlaceholderCollector();
            builder(collector);
            var namespaceImport = new ScriptTypeList(path, collector.Placeholders());
            file.Members.Add(namespaceImport);
            return this;
        }

        /// <summary>
        /// Returns the registered model type equivalent to the given type, or the type itself.
        /// </summary>
        /// <param name="type">Code-gen type.</param>
        private Type ResolveType(Type type) {
            // Same rule as ImportBuilder.ResolveType, but searches the file's sources rather than
            // the model's collection.
            return file.Sources.SingleOrDefault(m => TypeExtensions.IsEquivalentTo(m.ClassType, type))?.ClassType ?? type;
        }
    }

    internal class FilePathBuilder : IPathSelector, IKindSelector<IPathSelector> {
        private readonly TypeMapping file;

        public FilePathBuilder(TypeMapping file) {
            this.file = file;
        }

        /// <summary>
        /// The path is appended to the current name, so calling it twice nests, e.g. "api" then
        /// "dto" gives "api/dto" under the base path.
        /// </summary>
        public IPathSelector SetPath(string path) {
            file.Name = PathExtensions.CombinePaths(file.Name, path);
            return this;
        }

        public IPathSelector SetPath(OutputCasing casing) {
            file.Kind = casing;
            return this;
        }
    }

    internal class EnumMemberBuilder : IIndexedBuilder {
        private readonly TypeMetadata model;

        public EnumMemberBuilder(TypeMetadata model) {
            this.model = model;
        }

        public IIndexedBuilder AddValue(string name, int value) {
            model.EnumValues.Add(name, value);
            return this;
        }
    }

    internal class TypeReferenceBuilder : IGenericSelector, IKindSelector<IGenericSelector> {
        private readonly TypeMetadata model;

        public TypeReferenceBuilder(TypeMetadata model) {
            this.model = model;
        }

        public IGenericSelector SetBaseType(string name) {
            model.FileName = name;
            return this;
        }

        public IGenericSelector SetPath(string path) {
            // The new path is combined with the model's current relative namespace, not replacing
            // it.
            model.RelativeNamespace(PathExtensions.CombinePaths(model.RelativeNamespace(), path));
            return this;
        }

        public IGenericSelector SetPath(OutputCasing casing) {
            model.Casing = casing;
            return this;
        }
    }

    internal class PropertyBuilder : IValueBuilder {
        private readonly TypeMetadata owner;
        private readonly TypeMetadata item;

        public PropertyBuilder(TypeMetadata owner, TypeMetadata item) {
            this.owner = owner;
            this.item = item;
        }

        /// <summary>
        /// The resolved type is recorded on both the item and its owner.
        /// </summary>
        public IValueBuilder AddProperty(IMetadataBag type) {
            var resolved = ((BindingContext)type).GetTypeNode().ClassType;
            item.ConstraintTypes.Add(resolved);
            owner.ConstraintTypes.Add(resolved);
            return this;
        }

        public IValueBuilder AddProperty(Type type) {
            item.ConstraintTypes.Add(type);
            owner.ConstraintTypes.Add(type);
            return this;
        }

        public IValueBuilder AddListProperty(string name, bool? nullable = null) {
            // The property type is List<T> of the item's type, e.g. item Foo yields List<Foo> on
            // the owner.
            var listType = typeof(List<>).MakeGenericType(item.ClassType);
            var propertyInfo = new DerivedProperty(owner.ClassType, listType, name);
            var property = new FlaggedProperty();
            property.Info = propertyInfo;
            owner.FlaggedProperties.Add(property);
            // With nullable left null, no TypedProperty entry is written, and nullability is left
            // to later stages. Names are not checked for duplicates here.
            if (nullable.HasValue) {
                var mode = nullable.Value ? ResolutionMode.Nullable : ResolutionMode.NotNull;
                var typed = new TypedProperty();
                typed.Target = mode;
                typed.Info = propertyInfo;
                owner.ResolvedProperties.Add(typed);
            }
            return this;
        }

        public IValueBuilder AddProperty(string name, bool? nullable = null) {
            var propertyInfo = new DerivedProperty(owner.ClassType, item.ClassType, name);
            var property = new FlaggedProperty();
            property.Info = propertyInfo;
            owner.FlaggedProperties.Add(property);
            if (nullable.HasValue) {
                var mode = nullable.Value ? ResolutionMode.Nullable : ResolutionMode.NotNull;
                var typed = new TypedProperty();
                typed.Target = mode;
                typed.Info = propertyInfo;
                owner.ResolvedProperties.Add(typed);
            }
            return this;
        }
    }
}
