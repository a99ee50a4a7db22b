/*
 * Turns an OpenAPI document into generated code. The container gets a ModelGenerator as file
 * writer and the options object under two service types. Extraction builds a name annotator and a
 * registrar, then turns the document's operations into IOperation models, and processing hands
 * those models and the registrar to a SchemaEmitter. Processing needs RegisterExtraction to have
 * run first; otherwise _operations is still the constructor's empty list, so processing returns
 * before it would use the null registrar.
 */
using System.Linq;

namespace App.Contracts
{
	internal partial class SchemaGenerator : global::Abstractions.OpenApiBuilder<global::Codegen.Angular.InjectableBuilder>
	{
		/// <summary>
		/// The operations built from the document; Schemas returns this list itself.
		/// </summary>
		private global::System.Collections.Generic.List<global::Codegen.Core.IOperation> _operations;

		/// <summary>
		/// Created anew on each RegisterExtraction and passed only to the registrar built there.
		/// </summary>
		private global::Codegen.Angular.TypeNameAnnotator _annotator;

		/// <summary>
		/// Writes the operation types and imports of each service; GetRegistrar returns it.
		/// </summary>
		private global::Codegen.Angular.ReferenceTemplateRegistrar _registrar;

		/// <summary>
		/// Starts with an empty list so Schemas never returns null before RegisterExtraction runs.
		/// </summary>
		public SchemaGenerator()
		{
			_operations = new global::System.Collections.Generic.List<global::Codegen.Core.IOperation>();
		}

		protected override global::Codegen.Angular.InjectableBuilder CreateDefaultOptions()
		{
			return new global::Codegen.Angular.InjectableBuilder();
		}

		protected override void ConfigureContainer(global::Abstractions.ServiceContainer services, global::Codegen.Angular.InjectableBuilder conversion)
		{
			services.Register<global::Abstractions.IFileWriter, global::Codegen.Angular.ModelGenerator>();
			services.RegisterInstance<global::Codegen.Angular.InjectableBuilder>(conversion);
			// The same conversion object is registered as both InjectableBuilder and
			// GeneratorOptions, so resolving either type yields one instance.
			services.RegisterInstance<global::Codegen.Core.GeneratorOptions>(conversion);
		}

		protected override void RegisterExtraction(global::App.Documents.ApiDescription document)
		{
			_annotator = new global::Codegen.Angular.TypeNameAnnotator();
			global::Abstractions.SchemaTypeGenerator messageEmitterFactory = Container.Resolve<global::Abstractions.SchemaTypeGenerator>();
			_registrar = new global::Codegen.Angular.ReferenceTemplateRegistrar(_annotator, messageEmitterFactory, UnionTypesFile, AliasTypesFile, DictionaryTypesFile);
			// This registration happens before LoadOperations resolves OperationModelBuilder, so
			// the registrar is already in the container at that point.
			Container.RegisterInstance<global::Codegen.Core.IPropertyFilter>(_registrar);
			LoadOperations(document.Operations());
		}

		private void LoadOperations(global::System.Collections.Generic.List<global::App.OpenApi.OperationContext> extensions)
		{
			global::Abstractions.OperationModelBuilder validator = Container.Resolve<global::Abstractions.OperationModelBuilder>();
			// This replaces the field with a new list, so a list that Schemas returned earlier is
			// not updated.
			_operations = validator.BuildOperations(extensions).ToList();
		}

		protected override void ProcessExtraction(global::App.Documents.ApiDescription document)
		{
			// A document with no operations ends here, and no SchemaEmitter is built for it.
			if (_operations == null || !_operations.Any())
			{
				return;
			}
			global::Codegen.Angular.SchemaEmitter refinement = new global::Codegen.Angular.SchemaEmitter(new global::Codegen.Angular.ServiceMethodGenerator(), new global::Codegen.Angular.OperationNameResolver());
			refinement.Generate(Document, _operations, Options, _registrar);
		}

		public global::System.Collections.Generic.List<global::Codegen.Core.IOperation> Schemas()
		{
			return _operations;
		}

		public global::Codegen.Core.IPropertyFilter GetRegistrar()
		{
			// This is null until RegisterExtraction has run.
			return _registrar;
		}
	}
}
