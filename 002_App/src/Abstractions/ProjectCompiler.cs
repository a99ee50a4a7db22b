using Codegen.Angular;
using Codegen.Core;
using TypeScriptGeneration;

namespace Abstractions;

/// <summary>
/// Registers the services shared by every generation stage.
/// </summary>
internal static class ProjectCompiler
{
	/// <summary>
	/// Every service is a singleton of its container, so all generators share one components
	/// model. A stage registers its own options and definition afterwards, replacing the defaults.
	/// </summary>
	public static void RegisterCommonServices( ServiceContainer container )
	{
		container.RegisterSelf<ComponentsModel>();
		container.RegisterSelf<GeneratorOptions>();
		container.RegisterSelf<ParameterGroupFinder>();
		container.RegisterSelf<SchemaTypeGenerator>();
		container.RegisterSelf<OperationModelBuilder>();

		container.Register<INameFormatter, NameConverter>();
		container.Register<INameSanitizer, UnionNameResolver>();
		container.Register<IAliasResolver, PropertyNameQuoter>();
		container.Register<ITypeSanitizer, SchemaResolver>();
		container.Register<ITypeMapper, TypeScriptGeneration.SchemaTypeMapper>();
		container.Register<IPrimitiveMapper, TypeResolver>();
		container.Register<ITypeResolver, ArrayElementAnalyzer>();
		container.Register<IParameterBuilder, SchemaTypeEmitter>();
		container.Register<IRequiredChecker, CircularReferenceChecker>();
		container.Register<IAngularTypeMapper, TypeDescriptorBuilder>();
		container.Register<IImportBuilder, TypeSchemaBuilder>();
		container.Register<IFileWriter, ModelGenerator>();

		// Model emission
		container.Register<IModelCollector, ExtractedTypeEmitter>();
		container.Register<ISchemaRegistrar, SchemaRegistrar>();
		container.Register<IModelFileWriter, OperationParameterEmitter>();
		container.Register<IAngularServiceWriter, AngularEmitter>();
		container.Register<IServiceMethodBuilder, AliasTypeGenerator>();
		container.Register<IDictionaryTypeWriter, DictionaryTypeRegistrar>();

		// Union types
		container.Register<ITemplateRenderer, UnionTypeGenerator>();
		container.Register<IInterfaceBuilder, SchemaBuilder>();
		container.Register<IResponseWriter, TypeScriptEmitter>();
		container.Register<IDocumentFormatter, TypeArgumentResolver>();

		// Interface properties, written once every type is known
		container.Register<IPropertyAssigner, TypeScriptSchemaWriter>();
		container.Register<IStartable, ModelBodyWriter>();
	}
}
