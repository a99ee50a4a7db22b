/*
 * Registers the default services the loader resolves. Most entries map an interface to a class,
 * and the container builds each class once per container. FilterOptions, ISchemaTypeMapper and
 * ISchemaAttributor are registered as factories instead, so their objects are rebuilt on every
 * resolve. Because mappings overwrite while factories keep the first one registered, a second
 * Register call on the same container replaces the mappings but leaves the original factories in
 * place.
 */
using App.OpenApi;
using Codegen.Core;
using Codegen.Angular;
using Builders.Properties;

namespace App.Documents {
    internal static class ServiceRegistrar {
        public static void Register(ServiceContainer container) {
            Register(container, null);
        }
        public static void Register(ServiceContainer container, FilterOptions options) {
            // The options object is captured by the closure. When it is null, each resolve of
            // FilterOptions returns a new default object, so a change made to one resolved copy is
            // not seen by the next resolve.
            container.RegisterFactory<FilterOptions>(_ => options ?? new FilterOptions());
            container.Register<IClientFactory, DocumentGenerator>();
            container.Register<IClientBuilder, ReachableSchemaCollector>();
            container.Register<IReferenceNamer, SchemaNameHelper>();
            container.Register<ISchemaWriter, SchemaExtractionDispatcher>();
            container.Register<Codegen.Core.IStartable, PrimitiveSchemaRegistrar>();
            container.Register<IDocumentCleaner, DocumentProcessingPipeline>();
            container.Register<ISchemaRegistry, TypeRegistry>();
            // Because this is a factory, each resolve builds a new determiner with new rule
            // objects, in the order listed.
            container.RegisterFactory<ISchemaTypeMapper>(_ => new PrioritizedKindDeterminer(new System.Collections.Generic.List<IEnumStrategy> {
                new ReferenceRule(),
                new ArrayRule(),
                new CompositionRule(),
                new EnumRule(),
                new PrimitiveRule(),
                new DictionaryRule(),
                new ObjectRule(),
                new FreeFormRule()
            }));
            container.Register<IStartable, SchemaHydrator>();
            container.Register<ISchemaListSource, OperationBuilder>();
            container.Register<IAsyncTextReader, HttpTextFetcher>();
            container.Register<IDocumentPostProcessor, DictionarySchemaFilter>();
            container.Register<IDocumentWriter, SchemaDocumentVisitor>();
            container.Register<IDocumentReader, RequestBodySchemaExtractor>();
            container.Register<IDocumentLoader, ResponseSchemaExtractor>();
            container.Register<IDocumentValidator, HeaderSchemaCollector>();
            container.Register<IDocumentProcessor, InlineSchemaExtractor>();
            container.Register<IDocumentNormalizer, SchemaReferenceAssigner>();
            container.Register<IDocumentExporter, DocumentSchemaWalker>();
            container.Register<IDocumentVisitor, WebhookSchemaExtractor>();
            container.Register<ISchemaAdder, SimpleSchemaMapper>();
            // The mapper resolved here is a new object, separate from any mapper resolved
            // elsewhere. The registry and namer come from mappings, so they are the container's
            // shared singletons. Both generators receive the same three services. The router and
            // the unwrapper receive the same mapper.
            container.RegisterFactory<ISchemaAttributor>(provider => {
                ISchemaTypeMapper mapper = provider.Resolve<ISchemaTypeMapper>();
                ISchemaRegistry registry = provider.Resolve<ISchemaRegistry>();
                IReferenceNamer namer = provider.Resolve<IReferenceNamer>();
                System.Collections.Generic.List<IEnumValueReader> generators = new System.Collections.Generic.List<IEnumValueReader>() {
                    new ClassSchemaGenerator(registry, mapper, namer),
                    new AllOfModelWriter(registry, mapper, namer)
                };

                SchemaExtractionRouter router = new SchemaExtractionRouter(mapper, generators);

                return new UnionSchemaUnwrapper(mapper, router);
            });
            container.Register<ISchemaAliasWriter, ArraySchemaProcessor>();
            container.Register<ISchemaCollector, SchemaModelBuilder>();
            container.Register<SimpleExtractor, EnumSchemaHandler>();
            container.Register<IReferenceHandler, ComponentReferenceBuilder>();
            container.Register<ISchemaValidator, FreeFormSchemaRule>();
            container.Register<ISchemaExporter, StringSchemaRule>();
        }
    }
}
