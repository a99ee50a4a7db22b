/*
 * Builds one ParameterDescriptor per constructor parameter of a class. Each descriptor records
 * whether the parameter maps to a property on the class ("public"), only on its base
 * ("protected"), or neither (empty). For each parameter index, IMemberLookup supplies an argument
 * set holding a default instance, argument values and declared properties, which are used for
 * matching. Every matched property is added to the shared IPropertyCollection. In the descriptor,
 * Name holds that access word and DefaultValue holds the parameter name.
 */
using App.Contracts;
using App.Reflection.Proxies;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace App.OpenApi
{
    class MemberBuilder : IOverloadProvider
    {
        private readonly ITypeInfoProvider typeInfoProvider;
        private readonly IParameterProvider parameterProvider;
        private readonly ITypePredicate typePredicate;
        private readonly IMemberLookup memberLookup;
        private readonly IPropertyCollection propertyCollection;
        public MemberBuilder(ITypeInfoProvider infoProvider, IParameterProvider parameters, ITypePredicate predicate, IMemberLookup lookup, IPropertyCollection properties)
        {
            typeInfoProvider = infoProvider;
            parameterProvider = parameters;
            typePredicate = predicate;
            memberLookup = lookup;
            propertyCollection = properties;
        }
        public IEnumerable<ParameterDescriptor> BuildMembers(Type classType)
        {
            var allParameters = parameterProvider.GetConstructorParameters(classType);
            var parameterCode = new List<ParameterDescriptor>();

            // Base properties are searched only when the base is not a built-in mapped type and is
            // not excluded by the predicate.
            var hasPropertiesInBase = classType.BaseType != null &&
                                        BuiltInTypeMappings.GetMappings().All((mapping) => mapping.ClrType != classType.BaseType)
                                        && !typePredicate.IsExcludedType(classType.BaseType);

            var currentClassInfo = typeInfoProvider.ResolveDefinition(classType);
            var visibleConstructor = currentClassInfo?.Constructor;
            var hasVisibleConstructor = visibleConstructor?.Any() == true;
            // Modifiers are later taken from this metadata by index; the array is empty when the
            // definition lists no constructor.
            var visibleConstructorParameters = hasVisibleConstructor ? visibleConstructor.ToArray() : Array.Empty<ParameterMetadata>();

            for (var i = 0; i < allParameters.Length; i++)
            {
                var currentParam = allParameters[i];
                var parameterName = currentParam.Name;
                var parameterType = currentParam.ParameterType;

                // This is the argument set for the i-th parameter. Its Target is the instance
                // whose property values are compared against the arguments.
                var parameterData = memberLookup.CreateArgumentSet(classType, i);

                var defaultValue = parameterData.Target;
                var isDefaultValueNull = defaultValue == null;
                var attributes = parameterData.Arguments;

                // The metadata route applies only when the definition lists a constructor, and the
                // names must match exactly.
                var hasCorrelatingProperty = hasVisibleConstructor
                    && parameterData.Properties.Any((candidate) => candidate.Name == parameterName);
                if (hasCorrelatingProperty)
                {
                    var foundProperty = classType.GetProperty(parameterName);
                    propertyCollection.Add(foundProperty);
                }

                // Fallback: a declared property matches when its name with a lowercased first
                // letter equals the parameter name. When a default instance exists, one of the
                // argument values must also equal that property's value.
                if (!hasCorrelatingProperty)
                {
                    // The property has to have the same name as the parameter.
                    var propertiesOnDeclaringClass = classType.GetProperties();

                    for (var j = 0; j < propertiesOnDeclaringClass.Length; j++)
                    {
                        var declaredProperty = propertiesOnDeclaringClass[j];
                        var equalComparisonDeclaringClass = isDefaultValueNull ? null : declaredProperty.GetValue(defaultValue);

                        // For example, property "UserId" matches parameter "userId". With no
                        // instance, the name alone decides.
                        if (ChangeFirstLetterToLower(declaredProperty.Name) == currentParam.Name
                            && (isDefaultValueNull || attributes.Any((argument) => argument != null && argument.Equals(equalComparisonDeclaringClass))))
                        {
                            hasCorrelatingProperty = true;
                            propertyCollection.Add(declaredProperty);
                            // The first matching property wins.
                            break;
                        }
                    }
                }

                var hasCorrelatingPropertyOnBase = false;
                // The base search runs even when the class already matched, so one parameter can
                // add two properties to the collection.
                if (hasPropertiesInBase)
                {
                    var propertiesOnBaseClass = classType.BaseType.GetProperties();

                    for (var j = 0; j < propertiesOnBaseClass.Length; j++)
                    {
                        var baseProperty = propertiesOnBaseClass[j];
                        var equalComparisonBaseClass = isDefaultValueNull ? null : baseProperty.GetValue(defaultValue);

                        if (ChangeFirstLetterToLower(baseProperty.Name) == currentParam.Name
                            && (isDefaultValueNull || attributes.Any((argument) => argument != null && argument.Equals(equalComparisonBaseClass))))
                        {
                            hasCorrelatingPropertyOnBase = true;
                            propertyCollection.Add(baseProperty);
                            break;
                        }
                    }
                }

                var property = string.Empty;

                // A match on the class takes precedence over a match on the base.
                if (hasCorrelatingProperty)
                    property = "public";
                else if (hasCorrelatingPropertyOnBase)
                    property = "protected";

                parameterCode.Add(new ParameterDescriptor
                {
                    Name = property,
                    IsOptional = App.Contracts.TypeExtensions.IsNullableType(parameterType),
                    DefaultValue = parameterName,
                    ParameterType = parameterType,
                    Modifiers = visibleConstructorParameters.Length > i ? visibleConstructorParameters[i].Modifiers : Array.Empty<string>()
                });
            }

            return parameterCode;
        }

        private static string ChangeFirstLetterToLower(string text)
        {
            // Expects a non-empty string; for example, "Name" becomes "name".
            return text.Substring(0, 1).ToLower() + text.Substring(1);
        }
    }
}
