using System.Linq;

namespace App.Contracts
{
	internal partial class SchemaGenerator : global::Abstractions.OpenApiBuilder<global::Codegen.Angular.InjectableBuilder>
	{
		/// <summary>
		/// Starts with an empty list so Schemas never returns null before InitializeModel runs.
		/// </summary>
		public SchemaGenerator()
		{
			ajs = new global::System.Collections.Generic.List<global::Codegen.Core.IOperation>();
		}

		protected override global::Codegen.Angular.InjectableBuilder CreateModel()
		{
			return new global::Codegen.Angular.InjectableBuilder();
		}

		/// <summary>
		/// The same builder instance is registered under two types so both resolve to one shared
		/// object.
		/// </summary>
		protected override void RegisterServices(global::Abstractions.ServiceContainer services, global::Codegen.Angular.InjectableBuilder conversion)
		{
			services.Register<global::Abstractions.IFileWriter, global::Codegen.Angular.ModelGenerator>();
			services.RegisterInstance<global::Codegen.Angular.InjectableBuilder>(conversion);
			services.RegisterInstance<global::Codegen.Core.GeneratorOptions>(conversion);
		}

		/// <summary>
		/// The registrar must be created and registered before operations load, since loading
		/// resolves services from the container.
		/// </summary>
		protected override void InitializeModel(global::App.Documents.ApiDescription document)
		{
			ajq = new global::Codegen.Angular.TypeNameAnnotator();
			global::Abstractions.SchemaTypeGenerator messageEmitterFactory = Container.Resolve<global::Abstractions.SchemaTypeGenerator>();
			ajr = new global::Codegen.Angular.ReferenceTemplateRegistrar(ajq, messageEmitterFactory, ModelTypes, ServiceTypes, OperationTypes);
			Container.RegisterInstance<global::Codegen.Core.IPropertyFilter>(ajr);
			LoadOperations(document.Operations());
		}

		private void LoadOperations(global::System.Collections.Generic.List<global::App.OpenApi.OperationContext> extensions)
		{
			global::Abstractions.OperationModelBuilder validator = Container.Resolve<global::Abstractions.OperationModelBuilder>();
			// Replaces any earlier list with the freshly built operations.
			ajs = validator.BuildOperations(extensions).ToList();
		}

		protected override void GenerateOutput(global::App.Documents.ApiDescription document)
		{
			// Nothing is written when no operations were collected.
			if (ajs == null || !ajs.Any())
			{
				return;
			}
			global::Codegen.Angular.SchemaEmitter refinement = new global::Codegen.Angular.SchemaEmitter(new global::Codegen.Angular.ServiceMethodGenerator(), new global::Codegen.Angular.OperationNameResolver());
			refinement.__nabfbd10daf8965c8860b3582(Document, ajs, Options, ajr);
		}

		/// <summary>
		/// Returns the live list, not a copy; changes by callers affect later output.
		/// </summary>
		public global::System.Collections.Generic.List<global::Codegen.Core.IOperation> Schemas()
		{
			return ajs;
		}

		public global::Codegen.Core.IPropertyFilter GetRegistrar()
		{
			return ajr;
		}
	}
}
