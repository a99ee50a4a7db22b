/*
 * Produces one line of TypeScript member text for a CLR property. ForeignKeyModel and
 * CollectionModel properties go to dedicated overloads that emit their configured type text. Every
 * other property is classified in order as a built-in mapped type, a collection, an array, a
 * dictionary, a generated type, or anything else. Each branch then chooses between a plain
 * annotation, a definite-assignment "!" annotation, and a "= new ...()" initializer. The choice
 * depends on whether the declaring type is an interface, whether the name ends with "?", whether
 * the property predicate includes the property, and optional flags on a WrappedType's node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using App.Contracts;
using App.Reflection.Proxies;

namespace App.Sync
{
    internal class PropertyEmitter : IPropertyLabeler
    {
        private readonly ITypeNameProvider createClassHeaderGenerator;
        private readonly INameFormatter createTypeScriptPropertyNameFromPropertyGenerator;
        private readonly IPropertyPredicate propertyPredicate;
        private readonly ITypeNameBuilder createTypeScriptTypeFromType;
        private readonly ITypeNamer typeNamer;
        private readonly ITypeListProvider typeListProvider;

        public PropertyEmitter(
            ITypeNameProvider createClassHeaderGenerator,
            INameFormatter createTypeScriptPropertyNameFromPropertyGenerator,
            IPropertyPredicate propertyPredicate,
            ITypeNameBuilder createTypeScriptTypeFromType,
            ITypeNamer typeNamer,
            ITypeListProvider typeListProvider)
        {
            this.createClassHeaderGenerator = createClassHeaderGenerator;
            this.createTypeScriptPropertyNameFromPropertyGenerator = createTypeScriptPropertyNameFromPropertyGenerator;
            this.propertyPredicate = propertyPredicate;
            this.createTypeScriptTypeFromType = createTypeScriptTypeFromType;
            this.typeNamer = typeNamer;
            this.typeListProvider = typeListProvider;
        }

        /// <summary>
        /// The two model kinds are dispatched before any other work, so none of the classification
        /// below applies to them.
        /// </summary>
        public string BuildPropertyDeclaration(Type type, PropertyInfo propertyInfo)
        {
            if (propertyInfo is ForeignKeyModel foreignKeyModel)
            {
                return BuildPropertyDeclaration(type, foreignKeyModel);
            }
            if (propertyInfo is CollectionModel collectionModel)
            {
                return BuildPropertyDeclaration(type, collectionModel);
            }
            var name = createTypeScriptPropertyNameFromPropertyGenerator.FormatPropertyName(type, propertyInfo);

            var stringBuilder = new StringBuilder();

            var indentation = createClassHeaderGenerator.GetIndentation(type);

            var isOverride = string.Empty;
            // Only the property name is compared, so a same-named base property of any type adds
            // "override " before the name.
            if (type.BaseType != null && type.BaseType.GetProperties().Any(w => w.Name == propertyInfo.Name))
            {
                isOverride = "override ";
            }

            var propertyIsOptional = false;
            // Optional flags exist only on a WrappedType with a node; the property is found by
            // comparing PropertyInfo with == against the node's flagged properties, and a plain
            // Type leaves it non-optional.
            if (type is WrappedType wrappedType && wrappedType.Node != null)
            {
                var flaggedProperty = wrappedType.Node.FlaggedProperties.FirstOrDefault(w => w.Info == propertyInfo);
                if (flaggedProperty != null)
                {
                    propertyIsOptional = flaggedProperty.IsOptional;
                }
            }

            stringBuilder.Append(indentation + isOverride + name);
            // An optional property gets "?" right after its name; e.g. "fromDate" becomes
            // "fromDate?".
            if (propertyIsOptional)
            {
                stringBuilder.Append("?");
            }
            var isNullable = false;

            var propType = propertyInfo.PropertyType;

            // The property name formatter only lower-cases the first letter, so this is true only
            // when the property name itself ends with "?".
            var propertyNameEndsWithNullable = name.EndsWith("?");
            var isPropertyIncluded = propertyPredicate.ShouldIncludeProperty(type, propertyInfo);
            // SingleOrDefault throws if two built-in mappings match the property type, so the
            // mapping table must hold at most one entry per CLR type.
            var knownType = BuiltInTypeMappings.GetMappings()
                    .SingleOrDefault(w => App.Reflection.Proxies.TypeExtensions.IsEquivalentTo(w.ClrType, propType));

            bool isGeneratedType;
            // A nullable property gets "?" unless it is already optional, so "??" is never
            // written, or is an included date type, which gets an initializer instead. The
            // generated-type lookup then uses the first generic argument, e.g. Guid for
            // Nullable<Guid>.
            if (App.Contracts.TypeExtensions.IsNullableType(propType))
            {
                if (!IsInitializedDateType(knownType) && !propertyIsOptional)
                {
                    stringBuilder.Append("?");
                }
                isNullable = true;

                isGeneratedType = typeListProvider.GetGeneratedTypes().Contains(propType.GetGenericArguments().First());
            }
            else
            {
                // Closed generics are looked up by their generic type definition, e.g. List<Foo>
                // as List<>, so registering the open type covers every construction of it.
                isGeneratedType = typeListProvider.GetGeneratedTypes().Contains(
                    propType.IsGenericType ? propType.GetGenericTypeDefinition() : propType);
            }

            // A built-in mapping takes precedence over every other branch below.
            if (knownType != null)
            {
                var isInitializedDate = IsInitializedDateType(knownType);
                if (IsInterfaceType(type))
                {
                    stringBuilder.Append($": {knownType.TypeScriptName};");
                }
                else if (propertyNameEndsWithNullable && isInitializedDate)
                {
                    // skriver ut FromDate?: type = new type();
                    stringBuilder.Append($": {knownType.TypeScriptName} = new {knownType.TypeScriptName}();");
                }
                else if (isInitializedDate)
                {
                    // An included date type gets an initializer and no annotation; with
                    // TypeScriptName "Date" this writes " = new Date();".
                    stringBuilder.Append($" = new {knownType.TypeScriptName}();");
                }
                else
                {
                    // The "!" is left out when the value may be absent; e.g. a non-nullable
                    // property mapped to "number" yields "count!: number;", while a nullable one
                    // already has "?" and yields "count?: number;".
                    var notInitializer = isNullable || propertyNameEndsWithNullable || IsInterfaceType(type) ? "" : "!";
                    stringBuilder.Append($"{notInitializer}: {knownType.TypeScriptName};");
                }
            }
            else if (App.Contracts.TypeExtensions.IsCollectionType(propType))
            {
                // Collections are written as Array<T> from the first generic argument; the four
                // cases differ only in whether an initializer or a "!" is added, and interface
                // members and names ending in "?" never get "!".
                if (IsInterfaceType(type) && propertyNameEndsWithNullable)
                {
                    stringBuilder.Append(": Array<");
                    var genericType = propType.GenericTypeArguments.First();
                    stringBuilder.Append(createTypeScriptTypeFromType.ToTypeScriptName(genericType));
                    stringBuilder.Append(">;");
                }
                else if (propertyNameEndsWithNullable && isPropertyIncluded)
                {
                    stringBuilder.Append(": Array<");
                    var genericType = propType.GenericTypeArguments.First();
                    stringBuilder.Append(createTypeScriptTypeFromType.ToTypeScriptName(genericType));
                    stringBuilder.Append("> = new Array<");
                    stringBuilder.Append(createTypeScriptTypeFromType.ToTypeScriptName(genericType));
                    stringBuilder.Append(">();");
                }
                else if (IsInterfaceType(type))
                {
                    stringBuilder.Append(": Array<");
                    var genericType = propType.GenericTypeArguments.First();
                    stringBuilder.Append(createTypeScriptTypeFromType.ToTypeScriptName(genericType));
                    stringBuilder.Append(">;");
                }
                else
                {
                    // An included property gets only an initializer, e.g. " = new
                    // Array<string>();"; an excluded one gets an annotation, with "!" unless the
                    // name ends in "?".
                    var arrayIntializerAndDeclaration = isPropertyIncluded
                        ? " = new Array<"
                        : propertyNameEndsWithNullable || IsInterfaceType(type) ? ": Array<" : "!: Array<";
                    stringBuilder.Append(arrayIntializerAndDeclaration);
                    var genericType = propType.GenericTypeArguments.First();
                    stringBuilder.Append(createTypeScriptTypeFromType.ToTypeScriptName(genericType));
                    stringBuilder.Append(isPropertyIncluded ? ">();" : ">;");
                }
            }
            else if (propType.IsArray && propType.GetElementType() != null)
            {
                // Arrays follow the same four cases as collections but use the element type, e.g.
                // an included string[] on a class becomes " = new Array<string>();".
                if (IsInterfaceType(type) && propertyNameEndsWithNullable)
                {
                    stringBuilder.Append(": Array<");
                    stringBuilder.Append(createTypeScriptTypeFromType.ToTypeScriptName(propType.GetElementType()));
                    stringBuilder.Append(">;");
                }
                else if (propertyNameEndsWithNullable && isPropertyIncluded)
                {
                    var elementType = propType.GetElementType();
                    stringBuilder.Append(": Array<");
                    stringBuilder.Append(createTypeScriptTypeFromType.ToTypeScriptName(elementType));
                    stringBuilder.Append("> = new Array<");
                    stringBuilder.Append(createTypeScriptTypeFromType.ToTypeScriptName(elementType));
                    stringBuilder.Append(">();");
                }
                else if (IsInterfaceType(type))
                {
                    stringBuilder.Append(": Array<");
                    stringBuilder.Append(createTypeScriptTypeFromType.ToTypeScriptName(propType.GetElementType()));
                    stringBuilder.Append(">;");
                }
                else
                {
                    var arrayIntializerAndDeclaration = isPropertyIncluded
                        ? " = new Array<"
                        : propertyNameEndsWithNullable || IsInterfaceType(type) ? ": Array<" : "!: Array<";
                    stringBuilder.Append(arrayIntializerAndDeclaration);
                    var genericType = propType.GetElementType();
                    stringBuilder.Append(createTypeScriptTypeFromType.ToTypeScriptName(genericType));
                    stringBuilder.Append(isPropertyIncluded ? ">();" : ">;");
                }
            }
            else if (propType.IsGenericType &&
                     (propType.GetGenericTypeDefinition() == typeof(Dictionary<,>) ||
                      propType.GetGenericTypeDefinition() == typeof(IDictionary<,>)))
            {
                // Both generic arguments are converted and joined, e.g. Dictionary<string, Foo>
                // gives "Record<string, Foo>" when those names convert unchanged.
                var genericArguments = propType.GenericTypeArguments.ToList();
                var dictType = string.Join(", ",
                    genericArguments.Select(createTypeScriptTypeFromType.ToTypeScriptName));

                if (IsInterfaceType(type) && propertyNameEndsWithNullable)
                {
                    stringBuilder.Append($": Record<{dictType}>;");
                }
                else if (propertyNameEndsWithNullable && isPropertyIncluded)
                {
                    // The doubled braces in the interpolated string write an empty object literal
                    // "{}" as the initializer.
                    stringBuilder.Append($": Record<{dictType}> = {{}};");
                }
                else if (IsInterfaceType(type))
                {
                    stringBuilder.Append($": Record<{dictType}>;");
                }
                else
                {
                    var arrayIntializerAndDeclaration = isPropertyIncluded
                        ? $": Record<{dictType}> = {{}};"
                        : propertyNameEndsWithNullable || IsInterfaceType(type)
                            ? $": Record<{dictType}>;"
                            : $"!: Record<{dictType}>;";
                    stringBuilder.Append(arrayIntializerAndDeclaration);
                }
            }
            else if (isGeneratedType)
            {
                // A nullable generated type is annotated with its underlying type only, since "?"
                // was already written after the name.
                if (isNullable && propType.IsGenericType)
                {
                    var realType = propType.GenericTypeArguments.First();
                    var typescriptType = createTypeScriptTypeFromType.ToTypeScriptName(realType);
                    stringBuilder.Append(": " + typescriptType + ";");
                }
                else
                {
                    // Cases are tried in order: interface with a "?" name gets a bare annotation;
                    // an included, non-enum property with a "?" name gets annotation plus
                    // initializer; enums and excluded properties get an annotation, with "!" on
                    // class members whose name lacks "?"; remaining interface members get a bare
                    // annotation; anything else gets " = new T();".
                    var typescriptType = createTypeScriptTypeFromType.ToTypeScriptName(propType);
                    if (IsInterfaceType(type) && propertyNameEndsWithNullable)
                    {
                        stringBuilder.Append(": " + typescriptType + ";");
                    }
                    else if (propertyNameEndsWithNullable && isPropertyIncluded && !propType.IsEnum)
                    {
                        stringBuilder.Append(": " + typescriptType + " = new " + typescriptType + "();");
                    }
                    else if (propType.IsEnum || !isPropertyIncluded)
                    {
                        var nonUsableDeclaration = propertyNameEndsWithNullable || IsInterfaceType(type) ? "" : "!";
                        stringBuilder.Append(
                            $"{nonUsableDeclaration}: {typescriptType};");
                    }
                    else if (IsInterfaceType(type))
                    {
                        stringBuilder.Append(": " + typescriptType + ";");
                    }
                    else
                    {
                        stringBuilder.Append(" = new " + typescriptType + "();");
                    }
                }
            }
            else
            {
                // Any other type is constructed only for an included class property whose name
                // does not end in "?"; e.g. an included Foo gives "foo = new Foo();" and an
                // excluded one "foo!: Foo;".
                var useInitializer = isPropertyIncluded && !propertyNameEndsWithNullable && !IsInterfaceType(type);
                var arrayIntializerAndDeclaration = useInitializer
                    ? " = new "
                    : propertyNameEndsWithNullable || IsInterfaceType(type) ? ": " : "!: ";
                stringBuilder.Append(arrayIntializerAndDeclaration);
                stringBuilder.Append(createTypeScriptTypeFromType.ToTypeScriptName(propType));
                stringBuilder.Append(useInitializer ? "();" : ";");
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// True only for a built-in mapping flagged as a date whose CLR type the predicate
        /// includes; a null mapping yields false.
        /// </summary>
        private bool IsInitializedDateType(MappingEntry knownType)
        {
            return knownType != null && knownType.IsDate && propertyPredicate.ShouldIncludeType(knownType.ClrType);
        }

        /// <summary>
        /// Types whose IsInterface throws NotSupportedException are treated as classes.
        /// </summary>
        private static bool IsInterfaceType(Type type)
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

        /// <summary>
        /// Foreign-key members use the model's TypeScriptCode unchanged and take the optional flag
        /// from the node's property bindings. Interfaces get an annotation with "?" when optional;
        /// an initialized model is assigned its code, e.g. "owner = new Owner();" when
        /// TypeScriptCode is "new Owner()"; otherwise an annotation with "?" or "!" is written.
        /// </summary>
        private string BuildPropertyDeclaration(Type type, ForeignKeyModel propertyInfo)
        {
            var name = createTypeScriptPropertyNameFromPropertyGenerator.FormatPropertyName(type, propertyInfo);
            var indentation = createClassHeaderGenerator.GetIndentation(type);
            var isRecord = IsInterfaceType(type);

            var propertyIsOptional = false;
            if (type is WrappedType wrappedType && wrappedType.Node != null)
            {
                var binding = wrappedType.Node.PropertyBindings.FirstOrDefault(w => w.Info == propertyInfo);
                if (binding != null)
                {
                    propertyIsOptional = binding.IsOptional;
                }
            }

            // A null IsInitialized counts as false.
            var isInitialized = propertyInfo.IsInitialized.GetValueOrDefault();
            if (isRecord)
            {
                return indentation + name + (propertyIsOptional ? "?" : "") + ": " + propertyInfo.TypeScriptCode + ";";
            }
            if (isInitialized)
            {
                return indentation + name + " = " + propertyInfo.TypeScriptCode + ";";
            }
            return indentation + name + (propertyIsOptional ? "?" : "!") + ": " + propertyInfo.TypeScriptCode + ";";
        }

        /// <summary>
        /// Collection models build their type text from TypeTemplate with placeholders filled, and
        /// take the optional flag from the node's mapped types.
        /// </summary>
        private string BuildPropertyDeclaration(Type type, CollectionModel propertyInfo)
        {
            var name = createTypeScriptPropertyNameFromPropertyGenerator.FormatPropertyName(type, propertyInfo);
            var indentation = createClassHeaderGenerator.GetIndentation(type);
            var isRecord = IsInterfaceType(type);

            var propertyIsOptional = false;
            if (type is WrappedType wrappedType && wrappedType.Node != null)
            {
                var mappedType = wrappedType.Node.MappedTypes.FirstOrDefault(w => w.Info == propertyInfo);
                if (mappedType != null)
                {
                    propertyIsOptional = mappedType.IsOptional;
                }
            }

            var typeScriptType = ReplacePlaceholders(propertyInfo.TypeTemplate, propertyInfo.Replacements);
            var isInitialized = propertyInfo.IsInitialized.GetValueOrDefault();
            if (isRecord)
            {
                return indentation + name + (propertyIsOptional ? "?" : "") + ": " + typeScriptType + ";";
            }
            if (isInitialized)
            {
                // The filled template decides the initializer form: text starting with "new " is
                // used as is, text starting with "Array<" becomes " = new Array<...>();", and any
                // other text falls back to a "!" annotation, e.g. "name!: Record<string,
                // number>;".
                if (typeScriptType.StartsWith("new "))
                {
                    return indentation + name + " = " + typeScriptType + ";";
                }
                if (typeScriptType.StartsWith("Array<"))
                {
                    return indentation + name + " = new " + typeScriptType + "();";
                }
                return indentation + name + "!: " + typeScriptType + ";";
            }
            return indentation + name + (propertyIsOptional ? "?" : "!") + ": " + typeScriptType + ";";
        }

        /// <summary>
        /// Every replacement is applied without checking for its placeholder first, and a type is
        /// converted through ToTypeScriptName so containers and aliases are rendered; "any" is used
        /// when neither a template nor a type is given.
        /// </summary>
        private string ReplacePlaceholders(string template, List<IReplacement> replacements)
        {
            var result = template;
            foreach (var replacement in replacements)
            {
                string value;
                if (replacement is TemplateConfig templateConfig)
                {
                    value = templateConfig.Template;
                }
                else if (replacement.ReplacementType != null)
                {
                    value = createTypeScriptTypeFromType.ToTypeScriptName(replacement.ReplacementType);
                }
                else
                {
                    value = "any";
                }
                result = result.Replace(replacement.Placeholder, value);
            }
            return result;
        }
    }
}
