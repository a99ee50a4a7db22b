/*
 * Declares a generic property builder for entity type T0 that extends IPropertyBuilder with Map
 * methods. Each Map method returns IEntityPropertyBuilder<T0>, so chains keep the entity type.
 * Most Map methods mirror a With method without the canGenerateTypeScript parameter. Three of them
 * take a getter expression over T0 instead of, or besides, a property name.
 */
namespace Builders.Properties
{
	internal interface IEntityPropertyBuilder<T0> : global::App.OpenApi.IPropertyBuilder, global::App.Reflection.Proxies.IParameterRuleBuilder
	{
		global::Builders.Properties.IEntityPropertyBuilder<T0> MapClrType(global::System.Type valueType, string propertyName, bool? isNullable = default(bool?));
		global::Builders.Properties.IEntityPropertyBuilder<T0> MapColumn(global::App.Reflection.Proxies.IMetadataBag typeSymbol, string propertyName, bool? isNullable = default(bool?));
		global::Builders.Properties.IEntityPropertyBuilder<T0> MapName(string propertyName, string codeRange);
		/// <summary>
		/// getter is an expression tree typed Func&lt;T0, object&gt;, so a value-type member
		/// appears wrapped in a conversion to object.
		/// </summary>
		global::Builders.Properties.IEntityPropertyBuilder<T0> MapMember(global::System.Linq.Expressions.Expression<global::System.Func<T0, object>> getter, string propertyName);
		global::Builders.Properties.IEntityPropertyBuilder<T0> MapAlias(string propertyName);
		/// <summary>
		/// Takes only the getter and no propertyName, unlike MapMember.
		/// </summary>
		global::Builders.Properties.IEntityPropertyBuilder<T0> MapMemberProperty(global::System.Linq.Expressions.Expression<global::System.Func<T0, object>> getter);
		global::Builders.Properties.IEntityPropertyBuilder<T0> MapClrTypeNullable(global::System.Type valueType, string propertyName, bool? isNullable = default(bool?));
		global::Builders.Properties.IEntityPropertyBuilder<T0> MapRelation(global::System.Type valueType, global::System.Type elementType, string propertyName, bool? isNullable = default(bool?));
		global::Builders.Properties.IEntityPropertyBuilder<T0> MapColumnNullable(global::App.Reflection.Proxies.IMetadataBag typeSymbol, string propertyName, bool? isNullable = default(bool?));
		global::Builders.Properties.IEntityPropertyBuilder<T0> MapColumnRelation(global::App.Reflection.Proxies.IMetadataBag typeSymbol, global::App.Reflection.Proxies.IMetadataBag valueType, string propertyName, bool? isNullable = default(bool?));
		global::Builders.Properties.IEntityPropertyBuilder<T0> MapFlag(string propertyName, bool marshalIter);
		/// <summary>
		/// Takes a getter where MapFlag takes propertyName, and marshalIter is a plain bool.
		/// </summary>
		global::Builders.Properties.IEntityPropertyBuilder<T0> MapMemberFlag(global::System.Linq.Expressions.Expression<global::System.Func<T0, object>> getter, bool marshalIter);
		global::Builders.Properties.IEntityPropertyBuilder<T0> MapIndex(string valueCode, string propertyName, bool? isNullable = default(bool?));
		/// <summary>
		/// configure receives an ExpressionWriter, and isNullable is the only optional parameter
		/// here.
		/// </summary>
		global::Builders.Properties.IEntityPropertyBuilder<T0> MapIndexOptions(string valueCode, string propertyName, global::System.Action<global::App.Reflection.Proxies.ExpressionWriter> configure, bool? isNullable = default(bool?));
	}
}
