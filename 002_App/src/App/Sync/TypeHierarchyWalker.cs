/*
 * Produces a flat list of records for a type, its generic arguments, their non-built-in
 * constraints, its base type and its interfaces. Each record carries Position, the nesting depth,
 * and Length, an argument index or slot number. The generic name formatter reads these records to
 * tell whether a generic parameter was already declared. _constraintsInProgress is shared instance
 * state that stops self-referential constraints, such as T constrained to IEquatable<T>, from
 * recursing forever.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using App.Contracts;

namespace App.Sync
{
    internal class TypeHierarchyWalker : ITypeMemberQuery
    {
        private readonly HashSet<Type> _constraintsInProgress = new HashSet<Type>();

        public IEnumerable<MemberSpec> Walk(Type type)
        {

            var typeDeclaration = new List<MemberSpec>();
            const int typeIndex = 0;
            const int initialGenericPosition = 0;
            Walk(type, typeIndex, initialGenericPosition, typeDeclaration);

            // Slots start after the type's own arguments. For a type with two arguments the start
            // is 3, so the base type gets slot 4 and interfaces get 5, 7, 9 and so on, because
            // each one both increments and adds its index.
            var baseTypeParameters = type.IsGenericType ? type.GenericTypeArguments.Length + 1 : 1;
            if (type.BaseType != null)
            {
                Walk(type.BaseType, typeIndex, ++baseTypeParameters,
                    typeDeclaration);
            }
            var interfaceTypes = type.GetInterfaces();
            for (var i = 0; i < interfaceTypes.Length; i++)
            {
                Walk(interfaceTypes[i], typeIndex, (++baseTypeParameters) + i, typeDeclaration);
            }
            return typeDeclaration;
        }
        private void Walk(Type type, int typePosition, int initialPosition, List<MemberSpec> genericsParameters)
        {
            
            // The outer type is recorded before its arguments, so records appear in depth-first
            // order.
            genericsParameters.Add(new MemberSpec
            {
                ValueType = type,
                Name = type.Name,
                Length = initialPosition,
                Position = typePosition
            });

            if (type.IsGenericType)
            {

                var parameterTypes = type.GetGenericArguments();

                if (parameterTypes.Any())
                {
                    // All direct arguments share the next depth, and their constraints go one
                    // level deeper.
                    var nextTypePosition = typePosition + 1;

                    for (var i = 0; i < parameterTypes.Length; i++)
                    {
                        
                        var parameterType = parameterTypes[i];
                        var parameterConstraints = parameterType.IsGenericParameter
                            ? parameterType.GetGenericParameterConstraints().ToList()
                            : new List<Type>();

                        Walk(parameterType, nextTypePosition, i, genericsParameters);

                        if (parameterConstraints.Any())
                        {
                            var nextConstraintTypePosition = nextTypePosition + 1;

                            for (var x = 0; x < parameterConstraints.Count; x++)
                            {
                                var parameterConstraint = parameterConstraints[x];
                                // All is true when no built-in mapping has this CLR type, so only
                                // constraints outside the built-in mappings get walked.
                                if (!BuiltInTypeMappings.GetMappings().All(mapping => mapping.ClrType != parameterConstraint))
                                    continue;
                                // A constraint that is already being walked higher up the stack is
                                // skipped, which ends the recursion for cycles such as T
                                // constrained to IEquatable<T>.
                                if (!_constraintsInProgress.Add(parameterConstraint))
                                    continue;
                                try
                                {
                                    Walk(parameterConstraint, nextConstraintTypePosition, i, genericsParameters);
                                }
                                finally
                                {
                                    // Removed in finally so the same constraint can be walked
                                    // again on another branch, and an exception does not leave it
                                    // blocked.
                                    _constraintsInProgress.Remove(parameterConstraint);
                                }
                            }
                        }
                        else
                        {
                            Walk(parameterType, nextTypePosition, i, genericsParameters);
                        }
                    }
                }
            }
        }
    }
}
