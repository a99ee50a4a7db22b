/*
 * Declares the internal contracts the type generator works through. Union and alias writers each
 * pair a bool candidate check on a Section with a method that writes into an
 * IParameterRuleBuilder. The alias and union maps share one tuple shape, a ReferenceId with a
 * mapped IResolverSource, so one Dictionary can be passed to both writers. Further members supply
 * filters and type mappings, name formatting and quoting, and build or register types from a
 * SchemaDefinition and its PathEntry list.
 */
namespace Abstractions
{
	internal interface IUnionSchemaWriter
	{
		bool IsUnionCandidate(global::App.Documents.Section schema);

		/// <summary>
		/// The enum, union and alias maps arrive as IReadOnlyDictionary, so a union writer can only
		/// read them. The renamed, conflict and duplicate HashSet&lt;string&gt; arguments are
		/// mutable, so an implementation can record reference ids in them.
		/// </summary>
		void WriteUnionSchema(global::App.Reflection.Proxies.IParameterRuleBuilder targetWriter, string className, global::App.Documents.Section schema, global::System.Collections.Generic.IReadOnlyDictionary<string,global::App.Reflection.Proxies.IMetadataBag> enumMap, global::System.Collections.Generic.IReadOnlyDictionary<string,(string ReferenceId, global::App.Reflection.Proxies.IResolverSource MappedType)> unionTypes, global::System.Collections.Generic.IReadOnlyDictionary<string,(string ReferenceId, global::App.Reflection.Proxies.IResolverSource MappedType)> aliasTypes, global::Abstractions.IDictionaryTypeTable messageEmitter, global::System.Collections.Generic.HashSet<string> renamedReferenceIds, global::System.Collections.Generic.HashSet<string> conflictReferenceIds, global::System.Collections.Generic.HashSet<string> duplicateReferenceIds);
	}

	internal interface IAliasSchemaWriter
	{
		bool IsAliasCandidate(global::App.Documents.Section enumSchema);

		/// <summary>
		/// Unlike the union writer, this takes aliasTypes and enumMap as IDictionary plus a
		/// seenEnumTypeIds set, so an implementation can add entries that later calls see.
		/// </summary>
		void WriteAliasSchema(global::App.Reflection.Proxies.IParameterRuleBuilder targetWriter, string className, global::App.Documents.Section enumSchema, global::System.Collections.Generic.IDictionary<string,(string ReferenceId, global::App.Reflection.Proxies.IResolverSource MappedType)> aliasTypes, global::System.Collections.Generic.IDictionary<string,global::App.Reflection.Proxies.IMetadataBag> enumMap, global::System.Collections.Generic.HashSet<string> seenEnumTypeIds);
	}

	internal interface IFilterProvider
	{
		bool IsEnabled { get; }

		global::System.Func<global::EvteNia.OpenApi.Models.IOperationContext, bool> OperationFilter { get; }

		global::System.Func<global::EvteNia.OpenApi.Models.IHeaderFilterContext, bool> HeaderFilter { get; }

		/// <summary>
		/// CLR type to generate for each (OpenAPI type, format) pair
		/// </summary>
		global::System.Collections.Generic.Dictionary<(string OpenApiType, string Format), global::System.Type> TypeMappings { get; }
	}

	internal interface INameFormatter
	{
		string FormatSchemaName(string id);
		string FormatPropertyName(string id);
		string FormatPathName(string value);
		string FormatTagName(string value);
		string FormatKeyName(string value);
		string FormatValueName(string value);
		/// <summary>
		/// IsReservedName returns only a bool, so it reports on a value without renaming it.
		/// </summary>
		bool IsReservedName(string value);
	}

	internal interface IAliasResolver
	{
		string QuotePropertyName(string value);
		/// <summary>
		/// NeedsQuotes only reports whether a name needs quoting, and QuotePropertyName returns the
		/// quoted text.
		/// </summary>
		bool NeedsQuotes(string value);
	}

	internal interface ITypeBuilder
	{
		/// <summary>
		/// Unlike RegisterType, this also takes the alias map and returns the built
		/// IResolverSource. context is optional and defaults to default(GeneratorOptions).
		/// </summary>
		global::App.Reflection.Proxies.IResolverSource BuildType(global::App.Reflection.Proxies.SchemaDefinition openApiDocument, global::System.Collections.Generic.List<global::App.Documents.PathEntry> operations, global::System.Collections.Generic.IDictionary<string,global::App.Reflection.Proxies.IMetadataBag> serviceEmitters, global::System.Collections.Generic.IDictionary<string,(string ReferenceId, global::App.Reflection.Proxies.IResolverSource MappedType)> aliasTypes, global::System.Collections.Generic.IDictionary<string,global::App.Reflection.Proxies.IMetadataBag> writers, global::Codegen.Core.GeneratorOptions context = default(global::Codegen.Core.GeneratorOptions));
	}

	internal interface ITypeRegistrar
	{
		void RegisterType(global::App.Reflection.Proxies.SchemaDefinition openApiDocument, global::System.Collections.Generic.List<global::App.Documents.PathEntry> operations, global::System.Collections.Generic.IDictionary<string,global::App.Reflection.Proxies.IMetadataBag> serviceEmitters, global::Codegen.Core.GeneratorOptions context = default(global::Codegen.Core.GeneratorOptions));
	}
}
