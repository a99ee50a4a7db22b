/*
 * Renders a type's name with its generic arguments in angle brackets. A generic parameter gets
 * "Name extends Constraint" only when its constraint has not already been declared at an earlier
 * position. Format first asks the walker for position records covering the type, its arguments,
 * constraints, base type and interfaces. ResolveType then appends names recursively, and
 * HasMissingGeneric checks those records to decide whether to print an extends clause. For
 * example, List<int> becomes the aliased name of List, then "<", the alias of int, and ">".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using App.Contracts;

namespace App.Sync
{
    internal class GenericTypeNameFormatter : ITypeIndexNamer

    {
        private readonly ITypeMemberQuery _typeDependencyService;

        private readonly ITypeNamer _typeService;

        public GenericTypeNameFormatter(ITypeMemberQuery typeDependencyService, ITypeNamer typeService)
        {
            _typeDependencyService = typeDependencyService;
            _typeService = typeService;
        }

        /// <summary>
        /// The indention argument becomes the starting parameter position passed to ResolveType,
        /// while the type position starts at 0.
        /// </summary>
        public string Format(Type type, int indention)
        {
            var parameters = _typeDependencyService.Walk(type);

            
            var stringBuilder = new StringBuilder();
            ResolveType(type, 0, indention , stringBuilder, parameters.ToList());
            return stringBuilder.ToString();
        }

        private void ResolveType(Type type, int typePosition, int parameterPosition, StringBuilder stringBuilder,
            List<MemberSpec> parameters)
        {
             // The aliased name is written first for every type, and non-generic types stop here.
             stringBuilder.Append(_typeService.GetAliasedTypeName(type));

             if (type.IsGenericType)
             {
                 var parameterTypes = type.GetGenericArguments();

                 if (parameterTypes.Any())
                 {
                     var nextTypePosition = typePosition + 1;
                     // Constrained arguments recurse at typePosition + 2. For example, at
                     // typePosition 0, HasMissingGeneric checks position 1 and nested constraints
                     // resolve at position 2.
                     var nextParameterPosition = nextTypePosition + 1;

                     stringBuilder.Append("<");

                     for (var i = 0; i < parameterTypes.Length; i++)
                     {
                         var parameterType = parameterTypes[i];
                         var parameterConstraints = parameterType.IsGenericParameter
                             ? parameterType.GetGenericParameterConstraints().ToList()
                             : new List<Type>();

                         // When a type has several generic arguments, only the first constraint of
                         // each parameter is considered.
                         if (parameterTypes.Length > 1)
                         {
                             parameterConstraints = parameterConstraints.Take(1).ToList();
                         }

                         if (parameterConstraints.Any())
                         {
                             var constraintCount = 0;
                             var hasConstraint = false;
                             for (var x = 0; x < parameterConstraints.Count; x++)
                             {
                                 var constraint = parameterConstraints[x];

                                 //first constraint
                                 if (constraintCount == 0 &&
                                     HasMissingGeneric(parameterType, nextTypePosition, i + parameterPosition, parameters))
                                 {
                                     // Reached only for the first constraint, and only when no
                                     // earlier record declares this parameter. The parameter index
                                     // used is i plus the incoming parameterPosition.
                                     var parameterTypeName = _typeService.GetAliasedTypeName(parameterType);
                                     stringBuilder.Append(parameterTypeName + " extends ");
                                     hasConstraint = true;
                                 }

                                 //constraint after the first one
                                 if (constraintCount > 0 && constraintCount < parameterConstraints.Count)
                                 {
                                     stringBuilder.Append(", ");
                                 }

                                 //if there was a constraint printed, resolve the constraint, else the parameter
                                 var selectType = hasConstraint ? constraint : parameterType;

                                 // The constraint is resolved when an extends clause was printed,
                                 // otherwise the parameter itself. Either way the index x becomes
                                 // the nested parameter position.
                                 ResolveType(selectType, nextParameterPosition, x, stringBuilder, parameters);
                                 constraintCount++;
                             }
                         }
                         else
                         {
                             // Closed arguments and unconstrained parameters recurse with the
                             // unchanged positions.
                             ResolveType(parameterType, typePosition, parameterPosition, stringBuilder, parameters);
                         }

                         // The separator goes between arguments, never after the last one.
                         if (i < parameterTypes.Length - 1)
                         {
                             stringBuilder.Append(", ");
                         }
                     }

                     stringBuilder.Append(">");
                 }
             }
        }

        /// <summary>
        /// Returns true when no record exists for this exact generic parameter at an earlier
        /// position, or at the same position with a smaller Length. For example, a record with
        /// Position 1 and Length 0, checked with typePosition 1 and parameterPosition 2, counts as
        /// already declared, so the result is false.
        /// </summary>
        private static bool HasMissingGeneric(Type type, int typePosition, int parameterPosition, List<MemberSpec> parameters)
        {
            var parameter = parameters.FirstOrDefault(a => a.ValueType.IsGenericParameter && a.ValueType == type && (a.Position < typePosition || a.Position == typePosition && a.Length <parameterPosition));

            return parameter == null;
        }
    }
}
