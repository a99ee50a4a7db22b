/*
 * Builds the text of a super(...) call for a derived type, along with the base constructor
 * parameter types it used. A base counts only when it is not a built-in mapped type and not
 * excluded. Each base parameter gets an argument name from the derived constructor. The first
 * choice is a derived parameter whose argument set shares a property name with the base
 * parameter's set. Failing that, the only derived parameter of the same type is used; otherwise
 * the argument is "undefined". Shared properties are added to the IPropertyCollection, and without
 * a qualifying base the text is empty.
 */
using App.Contracts;
using App.Reflection.Proxies;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace App.OpenApi
{
    class SuperCallBuilder : ISignatureResolver
    {
        private readonly IMemberLookup memberLookup;
        private readonly IPropertyCollection propertyCollection;
        private readonly IParameterProvider parameterProvider;
        private readonly ITypePredicate typePredicate;

        public SuperCallBuilder(IMemberLookup lookup, IPropertyCollection properties, IParameterProvider parameters, ITypePredicate predicate)
        {
            memberLookup = lookup;
            propertyCollection = properties;
            parameterProvider = parameters;
            typePredicate = predicate;
        }

        public Tuple<string, IEnumerable<Type>> BuildSuperCall(Type derivedType)
        {
            var hasBaseType = derivedType.BaseType != null
                && BuiltInTypeMappings.GetMappings().All((mapping) => mapping.ClrType != derivedType.BaseType)
                && !typePredicate.IsExcludedType(derivedType.BaseType);

            var code = new StringBuilder();
            var usedTypes = new List<Type>();
            var arguments = new List<Tuple<Type, string>>();

            if (hasBaseType)
            {
                var baseParameters = parameterProvider.GetConstructorParameters(derivedType.BaseType);
                if (baseParameters.Length == 0)
                {
                    // A parameterless base constructor gets a bare super(); preceded by "\n\r" and
                    // indentation.
                    code.Append("\n\r  super();");
                }
                else
                {
                    code.Append("super(");
                    var ownParameters = parameterProvider.GetConstructorParameters(derivedType);

                    for (var i = 0; i < baseParameters.Length; i++)
                    {
                        var parameterType = baseParameters[i].ParameterType;
                        // Every base parameter type is recorded in base order, including
                        // parameters left as "undefined".
                        usedTypes.Add(parameterType);

                        var argument = "undefined";
                        // This is the argument set of the i-th base parameter; it is compared
                        // against each derived parameter's set below.
                        var baseArguments = memberLookup.CreateArgumentSet(derivedType.BaseType, i);

                        for (var j = 0; j < ownParameters.Length; j++)
                        {
                            var ownArguments = memberLookup.CreateArgumentSet(derivedType, j);
                            var baseProperties = baseArguments.Properties;
                            var ownProperties = ownArguments.Properties;

                            // Any shared property name counts, and the first derived parameter j
                            // that shares one supplies the argument.
                            if (baseProperties != null && ownProperties != null
                                && baseProperties.Any((baseProperty) => ownProperties.Any((ownProperty) => baseProperty.Name == ownProperty.Name)))
                            {
                                argument = ownParameters[j].Name;
                                var matchingProperty = baseProperties.First((baseProperty) => ownProperties.Any((ownProperty) => baseProperty.Name == ownProperty.Name));
                                propertyCollection.Add(matchingProperty);
                                break;
                            }
                        }

                        // The type fallback applies only when exactly one derived parameter has
                        // that type. For example, two int parameters leave the argument as
                        // "undefined".
                        if ("undefined".Equals(argument) && ownParameters.Count((parameter) => parameter.ParameterType == parameterType) == 1)
                        {
                            argument = ownParameters.Single((parameter) => parameter.ParameterType == parameterType).Name;
                        }

                        arguments.Add(new Tuple<Type, string>(parameterType, argument));
                    }

                    // Entries whose type IsNullableType reports false come first. OrderBy is
                    // stable, so order within each group is kept; for example, [A nullable, B not]
                    // becomes [B, A].
                    arguments = arguments.OrderBy((entry) => App.Contracts.TypeExtensions.IsNullableType(entry.Item1)).ToList();

                    for (var k = 0; k < arguments.Count; k++)
                    {
                        code.Append(arguments[k].Item2);
                        // The count of arguments equals the number of base parameters, so commas
                        // fall only between entries. With three arguments, a comma follows the
                        // first and second only.
                        if (k + 1 < baseParameters.Length && baseParameters.Length > 1)
                        {
                            code.Append(", ");
                        }
                    }

                    code.Append(");");
                }
            }

            return new Tuple<string, IEnumerable<Type>>(code.ToString(), usedTypes);
        }
    }
}
