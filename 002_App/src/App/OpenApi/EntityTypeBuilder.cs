/*
 * Turns rule calls into generic type parameters on one TypeMetadata. Each mapping creates a new
 * TypeMetadata node for the parameter that shares the owner's AllTypes, links the parameter's
 * reference object back to that node, and appends the parameter's class type to the owner's
 * TypeParameters. Mappings made from a source type also add a constraint on that type. The type is
 * first resolved against AllTypes, so an equivalent known model type is used instead of the raw
 * type. When a property name is given, a DerivedProperty typed by the new parameter is recorded in
 * FlaggedProperties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Contracts;
using App.Reflection.Bindings;
using App.Reflection.Proxies;
using TypeExtensions = App.Reflection.Proxies.TypeExtensions;

namespace App.OpenApi
{
    internal class EntityTypeBuilder : IRuleBuilder
    {
        private readonly TypeMetadata typeMetadata;

        public EntityTypeBuilder(TypeMetadata typeMetadata)
        {
            this.typeMetadata = typeMetadata;
        }

        /// <summary>
        /// Declares a parameter by name alone. It is marked declared, added as both parameter and
        /// argument, and given no constraint.
        /// </summary>
        public IRuleBuilder MapNamedType(string name, string propertyName = null)
        {
            var itemRef = new ItemRef(name, string.Empty);
            var wrappedType = new WrappedType(itemRef);
            var parameter = new TypeMetadata(typeMetadata.AllTypes, wrappedType)
            {
                IsGenericParameter = true,
                IsDeclared = true,
            };
            // Back-link from the reference to the metadata node just built for it.
            itemRef.Node = parameter;

            typeMetadata.TypeParameters.Add(parameter.ClassType);
            typeMetadata.TypeArguments.Add(parameter.ClassType);
            AddDerivedProperty(propertyName, parameter);
            return this;
        }

        /// <summary>
        /// Unlike the single-name overloads, this adds each name to TypeParameters only, not
        /// TypeArguments, and leaves IsDeclared unset. An empty sequence changes nothing, and
        /// repeated names each produce their own parameter.
        /// </summary>
        public IRuleBuilder MapNamedTypes(IEnumerable<string> names)
        {
            foreach (string name in names)
            {
                var itemRef = new ItemRef(name, string.Empty);
                var wrappedType = new WrappedType(itemRef);
                var parameter = new TypeMetadata(typeMetadata.AllTypes, wrappedType)
                {
                    IsGenericParameter = true,
                };
                itemRef.Node = parameter;

                typeMetadata.TypeParameters.Add(parameter.ClassType);
            }

            return this;
        }

        /// <summary>
        /// Registers the parameter the same way as the name-only overload. A null callback is
        /// allowed and skips property configuration.
        /// </summary>
        public IRuleBuilder MapNamedType(string name, Action<IValueBuilder> configure)
        {
            var itemRef = new ItemRef(name, string.Empty);
            var wrappedType = new WrappedType(itemRef);
            var parameter = new TypeMetadata(typeMetadata.AllTypes, wrappedType)
            {
                IsGenericParameter = true,
                IsDeclared = true,
            };
            itemRef.Node = parameter;

            typeMetadata.TypeParameters.Add(parameter.ClassType);
            typeMetadata.TypeArguments.Add(parameter.ClassType);

            if (configure != null)
            {
                // The builder receives both the owning metadata and the new parameter node.
                var builder = new PropertyBuilder(typeMetadata, parameter);
                configure(builder);
            }

            return this;
        }

        public IRuleBuilder MapType(IMetadataBag type, string propertyName = null)
        {
            Type classType = ((BindingContext)type).GetTypeNode().ClassType;
            return MapSourceType(classType, propertyName);
        }

        public IRuleBuilder MapType(IMetadataBag type, Action<IValueBuilder> configure)
        {
            WrappedType entityType = ((BindingContext)type).GetTypeNode().ClassType;
            // SingleOrDefault throws if AllTypes holds more than one equivalent entry. When none
            // matches, the entity type itself is used.
            WrappedType sourceType = typeMetadata.AllTypes
                .SingleOrDefault(t => TypeExtensions.IsEquivalentTo(t.ClassType, entityType))?.ClassType ?? entityType;

            // The parameter is named from the resolved type, so a source type named Order yields a
            // parameter named TOrder. The parameter node lists itself as its own parameter and
            // argument and carries the source type as its constraint.
            var itemRef = new ItemRef("T" + sourceType.Name, null);
            var wrappedType = new WrappedType(itemRef);
            var parameter = new TypeMetadata(typeMetadata.AllTypes, wrappedType);
            parameter.TypeParameters.Add(itemRef);
            parameter.TypeArguments.Add(wrappedType);
            parameter.ConstraintTypes.Add(sourceType);
            parameter.IsGenericParameter = true;
            wrappedType.Node = parameter;

            // The owner records the parameter three times: as a type parameter, a type argument
            // and a constraint type.
            typeMetadata.TypeParameters.Add(parameter.ClassType);
            typeMetadata.TypeArguments.Add(parameter.ClassType);
            typeMetadata.ConstraintTypes.Add(parameter.ClassType);

            if (configure != null)
            {
                var builder = new PropertyBuilder(typeMetadata, parameter);
                configure(builder);
            }

            return this;
        }

        public IRuleBuilder MapTypes(params IMetadataBag[] arguments)
        {
            foreach (IMetadataBag argument in arguments)
            {
                // The cast selects the property-name overload. A bare null would match both it and
                // the callback overload, and the call would not compile.
                MapType(argument, (string)null);
            }

            return this;
        }

        /// <summary>
        /// Builds the parameter the same way as the callback overload of MapType, but ends by
        /// optionally adding a derived property instead of running a callback.
        /// </summary>
        private IRuleBuilder MapSourceType(Type type, string propertyName = null)
        {
            Type sourceType = typeMetadata.AllTypes
                .SingleOrDefault(t => TypeExtensions.IsEquivalentTo(t.ClassType, type))?.ClassType ?? type;

            var itemRef = new ItemRef("T" + sourceType.Name, null);
            var wrappedType = new WrappedType(itemRef);
            var parameter = new TypeMetadata(typeMetadata.AllTypes, wrappedType);
            parameter.TypeParameters.Add(itemRef);
            parameter.TypeArguments.Add(wrappedType);
            parameter.ConstraintTypes.Add(sourceType);
            parameter.IsGenericParameter = true;
            wrappedType.Node = parameter;

            typeMetadata.TypeParameters.Add(parameter.ClassType);
            typeMetadata.TypeArguments.Add(parameter.ClassType);
            typeMetadata.ConstraintTypes.Add(parameter.ClassType);

            AddDerivedProperty(propertyName, parameter);
            return this;
        }

        private void AddDerivedProperty(string propertyName, TypeMetadata parameter)
        {
            // A null or empty name means the parameter is registered without any property.
            if (string.IsNullOrEmpty(propertyName))
            {
                return;
            }

            var property = new DerivedProperty(typeMetadata.ClassType, parameter.ClassType, propertyName);
            typeMetadata.FlaggedProperties.Add(new FlaggedProperty { Info = property });
        }
    }
}
