/*
 * Declares a fluent property builder whose methods all return IPropertyBuilder, so calls chain.
 * The methods differ in how a property's type is given: as a System.Type, as an IMetadataBag, as a
 * name with codeRange, or as a valueCode.
 */
namespace App.OpenApi
{
	internal interface IPropertyBuilder : global::App.Reflection.Proxies.IParameterRuleBuilder
	{
		/// <summary>
		/// isNullable is a bool? that defaults to null, which differs from an explicit false, and
		/// canGenerateTypeScript defaults to false wherever it appears.
		/// </summary>
		global::App.OpenApi.IPropertyBuilder WithClrType(global::System.Type valueType, string propertyName, bool? isNullable = default(bool?), bool canGenerateTypeScript = false);
		global::App.OpenApi.IPropertyBuilder WithColumn(global::App.Reflection.Proxies.IMetadataBag typeSymbol, string propertyName, bool? isNullable = default(bool?), bool canGenerateTypeScript = false);
		global::App.OpenApi.IPropertyBuilder WithName(string propertyName, string codeRange);
		global::App.OpenApi.IPropertyBuilder WithAlias(string propertyName);
		global::App.OpenApi.IPropertyBuilder WithDefault(global::System.Type valueType, string propertyName, bool? isNullable = default(bool?), bool canGenerateTypeScript = false);
		/// <summary>
		/// The relation forms take two types, a value type and an element type. WithMixedRelation
		/// pairs a System.Type value with an IMetadataBag element.
		/// </summary>
		global::App.OpenApi.IPropertyBuilder WithRelation(global::System.Type valueType, global::System.Type elementType, string propertyName, bool? isNullable = default(bool?), bool canGenerateTypeScript = false);
		global::App.OpenApi.IPropertyBuilder WithDefaultColumn(global::App.Reflection.Proxies.IMetadataBag typeSymbol, string propertyName, bool? isNullable = default(bool?), bool canGenerateTypeScript = false);
		global::App.OpenApi.IPropertyBuilder WithRelationColumns(global::App.Reflection.Proxies.IMetadataBag typeSymbol, global::App.Reflection.Proxies.IMetadataBag valueType, string propertyName, bool? isNullable = default(bool?), bool canGenerateTypeScript = false);
		global::App.OpenApi.IPropertyBuilder WithMixedRelation(global::System.Type valueType, global::App.Reflection.Proxies.IMetadataBag elementType, string propertyName, bool? isNullable = default(bool?), bool canGenerateTypeScript = false);
		/// <summary>
		/// WithFlag takes a plain bool marshalIter and no nullability arguments.
		/// </summary>
		global::App.OpenApi.IPropertyBuilder WithFlag(string propertyName, bool marshalIter);
		global::App.OpenApi.IPropertyBuilder WithIndex(string valueCode, string propertyName, bool? isNullable = default(bool?), bool canGenerateTypeScript = false);
		/// <summary>
		/// Takes WithIndex's parameters plus a callback that receives an ExpressionWriter.
		/// </summary>
		global::App.OpenApi.IPropertyBuilder WithIndexOptions(string valueCode, string propertyName, global::System.Action<global::App.Reflection.Proxies.ExpressionWriter> configure, bool? isNullable = default(bool?), bool canGenerateTypeScript = false);
	}
}
