/*
 * Decides whether a property, or a property type, is included. It combines per-type schema data
 * from the type info provider, the built-in type mappings and engine options.
 * ShouldIncludeProperty maps the property through the schema's accessors. When the schema lists a
 * typed entry with that name, the entry's resolution mode decides; otherwise ShouldIncludeType
 * does. Both paths reject built-in mapped types other than dates and require a non-nullable
 * collection or a type that is neither interface nor generic parameter.
 */
using System;
using System.Linq;
using System.Reflection;

using App.Contracts;
using App.Reflection.Proxies;

namespace App.Sync
{
    class PropertyFilter : IPropertyPredicate
    {
        readonly IEngineOptions options;
        readonly ITypeInfoProvider typeInfoProvider;
        /// <summary>
        /// Captured once from options.TypeFilter, so later changes to that option are not seen.
        /// </summary>
        readonly Func<Type, bool> notNullablePropertyChecker;

        public PropertyFilter(IEngineOptions options, ITypeInfoProvider typeInfoProvider)
        {
            this.options = options;
            this.typeInfoProvider = typeInfoProvider;
            notNullablePropertyChecker = options.TypeFilter;
        }

        public bool ShouldIncludeProperty(Type modelType, PropertyInfo property)
        {
            var schema = typeInfoProvider.ResolveDefinition(modelType);

            // When an accessor's secondary info is this property, its primary info is used
            // instead; with no schema or no match the original property stays.
            var propertyInfo = schema?.Accessors.FirstOrDefault(o => o.SecondaryInfo == property)?.PrimaryInfo ?? property;

            var propertyType = propertyInfo.PropertyType;

            var singleProperty = schema?.TypedProperties?.FirstOrDefault(o => o.Info.Name == propertyInfo.Name);

            if (singleProperty is not null)
            {
                return ShouldIncludeProperty(singleProperty.Target, modelType, propertyInfo, propertyType);
            }

            return ShouldIncludeType(propertyType);
        }

        bool ShouldIncludeProperty(ResolutionMode kind, Type modelType, PropertyInfo property, Type propertyType)
        {
            if (modelType.IsInterface)
                return false;

            var definition = BuiltInTypeMappings.GetMappings().FirstOrDefault(o => App.Reflection.Proxies.TypeExtensions.IsEquivalentTo(o.ClrType, propertyType));

            // && binds tighter than ||: an unmapped type is eligible if it is a non-nullable
            // collection, or if it is neither an interface nor a generic parameter; a mapped type
            // is eligible only when it is a date.
            bool eligible = definition is null
                ? !App.Contracts.TypeExtensions.IsNullableType(propertyType) && App.Contracts.TypeExtensions.IsCollectionType(propertyType)
                  || !propertyType.IsInterface && !propertyType.IsGenericParameter
                : definition.IsDate;

            if (!eligible)
                return false;

            switch (kind)
            {
                case ResolutionMode.Element:
                    return false;

                case ResolutionMode.Dictionary:
                    return true;

                case ResolutionMode.List:
                    return true;

                // Interface models already returned false above, so Primitive yields true here.
                case ResolutionMode.Primitive:
                    return modelType.IsInterface == false;
            }

            return false;
        }

        public bool ShouldIncludeType(Type propertyType)
        {
            var definition = BuiltInTypeMappings.GetMappings().FirstOrDefault(o => App.Reflection.Proxies.TypeExtensions.IsEquivalentTo(o.ClrType, propertyType));

            if (definition is not null && !definition.IsDate
                || IsEnum(propertyType))
                return false;

            if (!App.Contracts.TypeExtensions.IsNullableType(propertyType) && App.Contracts.TypeExtensions.IsCollectionType(propertyType)
                || !IsInterface(propertyType) && !IsGenericParameter(propertyType))
            {
                // A set ForceOverwrite overrides the filter delegate: true excludes every eligible
                // type, false includes it.
                if (options.ForceOverwrite.HasValue)
                    return !options.ForceOverwrite.Value;

                if (notNullablePropertyChecker is not null)
                    return propertyType switch
                    {
                        WrappedType reflectionType => notNullablePropertyChecker(reflectionType.Inner),
                        _ => notNullablePropertyChecker(propertyType)
                    };

                return true;
            }

            return false;
        }

        static bool IsEnum(Type type)
        {
            // A Type implementation that throws NotSupportedException here counts as non-enum
            // instead of failing the filter.
            try
            {
                return type.IsEnum;
            }
            catch (NotSupportedException)
            {
                return false;
            }
        }

        static bool IsInterface(Type type)
        {
            try
            {
                return type.IsInterface;
            }
            catch (NotSupportedException)
            {
                return false;
            }
        }

        static bool IsGenericParameter(Type type)
        {
            try
            {
                return type.IsGenericParameter;
            }
            catch (NotSupportedException)
            {
                return false;
            }
        }
    }
}
