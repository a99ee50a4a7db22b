/*
 * A property builder typed by the entity. It lets callers name members of T through lambdas and
 * otherwise forwards to the With methods of NamedPropertyBuilder, returning
 * IEntityPropertyBuilder<T> so chains stay typed. Every forwarding call that takes the trailing
 * flag passes false, and that value ends up as IsOptional on the recorded entry. Lambda-based
 * methods first turn the expression into a PropertyInfo with GetPropertyInfo, which accepts only a
 * property reflected from T or from a base class of T.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using App.Contracts;
using App.OpenApi;
using App.Reflection.Proxies;
using Builders.Properties;

namespace App.Reflection.Bindings
{
    internal class TypedPropertyBuilder<T> : NamedPropertyBuilder, IEntityPropertyBuilder<T>, IPropertyBuilder, IParameterRuleBuilder
    {
        public TypedPropertyBuilder(TypeMetadata modelBuilder)
            : base(modelBuilder)
        {
        }

        public IEntityPropertyBuilder<T> MapClrType(Type type, string propertyName, bool? required = null)
        {
            WithClrType(type, propertyName, required, false);
            return this;
        }

        public IEntityPropertyBuilder<T> MapColumn(IMetadataBag type, string propertyName, bool? required = null)
        {
            Type classType = ((BindingContext)type).GetTypeNode().ClassType;
            return MapClrType(classType, propertyName, required);
        }

        public IEntityPropertyBuilder<T> MapName(string propertyName, string label)
        {
            base.WithName(propertyName, label);
            return this;
        }

        /// <summary>
        /// Unlike MapName, which looks the property up by name on the metadata's class type, this
        /// takes the PropertyInfo straight from the lambda.
        /// </summary>
        public IEntityPropertyBuilder<T> MapMember(Expression<Func<T, object>> member, string label)
        {
            PropertyInfo property = GetPropertyInfo(member);
            modelBuilder.NamedProperties.Add(new NamedProperty
            {
                Info = property,
                Label = label,
            });
            return this;
        }

        public IEntityPropertyBuilder<T> MapAlias(string propertyName)
        {
            WithAlias(propertyName);
            return this;
        }

        /// <summary>
        /// Adds the selected property to IncludedProperties. It is the lambda counterpart of
        /// MapAlias.
        /// </summary>
        public IEntityPropertyBuilder<T> MapMemberProperty(Expression<Func<T, object>> member)
        {
            PropertyInfo property = GetPropertyInfo(member);
            modelBuilder.IncludedProperties.Add(property);
            return this;
        }

        public IEntityPropertyBuilder<T> MapClrTypeNullable(Type itemType, string propertyName, bool? required = null)
        {
            // Records a List of the item type, not the item type itself.
            WithDefault(itemType, propertyName, required, false);
            return this;
        }

        public IEntityPropertyBuilder<T> MapRelation(Type keyType, Type valueType, string propertyName, bool? required = null)
        {
            WithRelation(keyType, valueType, propertyName, required, false);
            return this;
        }

        public IEntityPropertyBuilder<T> MapColumnNullable(IMetadataBag itemType, string propertyName, bool? required = null)
        {
            Type classType = ((BindingContext)itemType).GetTypeNode().ClassType;
            WithDefault(classType, propertyName, required, false);
            return this;
        }

        public IEntityPropertyBuilder<T> MapColumnRelation(IMetadataBag keyType, IMetadataBag valueType, string propertyName, bool? required = null)
        {
            Type keyClassType = ((BindingContext)keyType).GetTypeNode().ClassType;
            Type valueClassType = ((BindingContext)valueType).GetTypeNode().ClassType;
            WithRelation(keyClassType, valueClassType, propertyName, required, false);
            return this;
        }

        public IEntityPropertyBuilder<T> MapFlag(string propertyName, bool required)
        {
            WithFlag(propertyName, required);
            return this;
        }

        /// <summary>
        /// Only the selected property's name is used. WithFlag then looks that name up again on the
        /// metadata's class type, which can be a different type from T.
        /// </summary>
        public IEntityPropertyBuilder<T> MapMemberFlag(Expression<Func<T, object>> member, bool required)
        {
            PropertyInfo property = GetPropertyInfo(member);
            WithFlag(property.Name, required);
            return this;
        }

        public IEntityPropertyBuilder<T> MapIndex(string propertyName, string typeName, bool? required = null)
        {
            WithIndex(propertyName, typeName, required, false);
            return this;
        }

        public IEntityPropertyBuilder<T> MapIndexOptions(string propertyName, string typeTemplate,
            Action<ExpressionWriter> configure, bool? required = null)
        {
            WithIndexOptions(propertyName, typeTemplate, configure, required, false);
            return this;
        }

        private static PropertyInfo GetPropertyInfo<TSource>(Expression<Func<TSource, object>> selector)
        {
            Type sourceType = typeof(TSource);
            Expression body = selector.Body;

            // Conversions are stripped because Func<T, object> wraps value-type members: x => x.Id
            // with an int Id arrives as Convert(x.Id). Nested conversions are removed one at a
            // time.
            while (body.NodeType == ExpressionType.TypeAs
                   || body.NodeType == ExpressionType.Convert
                   || body.NodeType == ExpressionType.ConvertChecked)
            {
                body = ((UnaryExpression)body).Operand;
            }

            // Any remaining body that is not a member access, such as a method call or a constant,
            // is rejected here.
            if (!(body is MemberExpression memberExpression))
                throw new ArgumentException($"Expression '{selector}' refers to a method, not a property.");

            if (!(memberExpression.Member is PropertyInfo property))
                throw new ArgumentException($"Expression '{selector}' refers to a field, not a property.");

            // The property must come from TSource or a base class of it. A null ReflectedType
            // throws InvalidOperationException instead.
            if (sourceType != property.ReflectedType
                && !sourceType.IsSubclassOf(property.ReflectedType ?? throw new InvalidOperationException()))
            {
                throw new ArgumentException($"Expression '{selector}' refers to a property that is not from type {sourceType}.");
            }

            return property;
        }
    }
}
