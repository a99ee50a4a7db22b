/*
 * Turns one extracted OpenAPI object schema at a time into TypeScript interface content.
 * WriteSchema decides how each base type is handled: extended as an interface, copied in property
 * by property, or merged wholesale. It then builds the final property and required sets and
 * configures the selector to add imports and emit every property through WriteProperty.
 * WriteProperty sorts a property into its array, dictionary, resolved-reference or bare-name path
 * and probes the lookup tables of the shared ComponentsModel, taking the first match. Resolved
 * type names pass through primitiveMapper and BindType, which binds a CLR type, a name string, or
 * object as a last resort.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Abstractions;
using App.Documents;
using App.OpenApi;
using App.Reflection.Proxies;
using INameFormatter = Abstractions.INameFormatter;

namespace TypeScriptGeneration
{
    internal class TypeScriptSchemaWriter : IPropertyAssigner
    {
        private readonly INameFormatter nameFormatter;
        private readonly ComponentsModel components;
        private readonly ParameterGroupFinder groupFinder;
        private readonly ITemplateRenderer templateRenderer;
        private readonly SchemaDefinition schemaDefinition;
        private readonly INameSanitizer nameSanitizer;
        /// <summary>
        /// Used here only through QuotePropertyName, which turns a raw schema key into the property
        /// name written to the output.
        /// </summary>
        private readonly IAliasResolver propertyNameQuoter;
        private readonly ITypeMapper typeMapper;
        private readonly IPrimitiveMapper primitiveMapper;
        private readonly ITypeResolver typeResolver;
        private readonly IParameterBuilder parameterBuilder;

        /// <summary>
        /// Stores each collaborator as given, with no checks. schemaDefinition is used only when
        /// writing generic references, and parameterBuilder only for arrays of arrays.
        /// </summary>
        public TypeScriptSchemaWriter(ParameterGroupFinder groupFinder, INameFormatter nameFormatter, ComponentsModel components, ITemplateRenderer templateRenderer, SchemaDefinition schemaDefinition, INameSanitizer nameSanitizer, IAliasResolver propertyNameQuoter, ITypeMapper typeMapper, IPrimitiveMapper primitiveMapper, ITypeResolver typeResolver, IParameterBuilder parameterBuilder)
        {
            this.groupFinder = groupFinder;
            this.nameFormatter = nameFormatter;
            this.components = components;
            this.templateRenderer = templateRenderer;
            this.schemaDefinition = schemaDefinition;
            this.nameSanitizer = nameSanitizer;
            this.propertyNameQuoter = propertyNameQuoter;
            this.typeMapper = typeMapper;
            this.primitiveMapper = primitiveMapper;
            this.typeResolver = typeResolver;
            this.parameterBuilder = parameterBuilder;
        }

        /// <summary>
        /// Works in stages that depend on each other. It classifies base types, collects the names
        /// inherited through interfaces, filters the schema's own properties, and merges in
        /// properties and required names from non-interface bases. If any properties remain, it
        /// configures imports and property emission. The lists filled inside the registrar callback
        /// are read right after that Configure call returns, so the later stages rely on the
        /// callback having run by then.
        /// </summary>
        public void WriteSchema(ExtractionSelector selector, PathEntry schema)
        {
            // FindGroup may return null, and the null check below handles that case.
            ParameterGroupFinder.ParameterGroup group = groupFinder.FindGroup(schema, components.ParameterGroups);
            bool mergeAllBaseTypes = false;
            List<string> polymorphicBaseTypes = new List<string>();
            // A schema that is a member of a parameter group whose DataTypeName is a primitive
            // type name gets every base type merged into it. None of its bases is then extended as
            // an interface.
            if (group != null && group.Members.Any(candidate => candidate.SchemaName == schema.Name))
            {
                // First cannot throw here because Any just found a match; with duplicate names,
                // the first member wins.
                ParameterGroupFinder.GroupMember member = group.Members.First(candidate => candidate.SchemaName == schema.Name);
                if (!string.IsNullOrEmpty(member.DataTypeName) && Abstractions.SchemaTypeMapper.IsPrimitiveTypeName(member.DataTypeName))
                {
                    mergeAllBaseTypes = true;
                }
            }

            List<EmittedMethod> interfaces = new List<EmittedMethod>();
            List<string> inlinedBaseTypes = new List<string>();
            if (!mergeAllBaseTypes)
            {
                if (schema.ObjectInfo?.BaseTypes != null && schema.ObjectInfo.BaseTypes.Any())
                {
                    selector.Configure((IInterfaceRegistrar registrar) =>
                    {
                        // Only the local list is replaced below, so schema.ObjectInfo.BaseTypes
                        // keeps every name for the later stages.
                        List<string> baseTypes = schema.ObjectInfo.BaseTypes;
                        if (baseTypes.Count > 1)
                        {
                            // With several bases and none special, all but the last are inlined.
                            // For example, bases [A, B, C] give inlinedBaseTypes [A, B], and only
                            // C is tried as an interface. If any base is special, all three are
                            // tried as interfaces.
                            if (!baseTypes.Any(baseName => HasSpecialProperties(baseName)))
                            {
                                for (int index = 0; index < baseTypes.Count - 1; index++)
                                {
                                    inlinedBaseTypes.Add(baseTypes[index]);
                                }
                                baseTypes = new List<string> { baseTypes.Last() };
                            }
                        }
                        foreach (string baseName in baseTypes)
                        {
                            IMetadataBag definition;
                            // A base name that is missing from TypeDefinitions is neither
                            // registered nor marked polymorphic. Because of that, the merge stage
                            // below skips copying its properties.
                            if (components.TypeDefinitions.TryGetValue(baseName, out definition))
                            {
                                // Polymorphic bases are not extended; their properties and
                                // required names are copied into this schema in the merge stage
                                // instead.
                                if (components.PolymorphicTypes.ContainsValue(definition as Builders.Properties.SchemaDefinition))
                                {
                                    polymorphicBaseTypes.Add(baseName);
                                }
                                else
                                {
                                    // Only definitions that are EmittedMethod instances can be
                                    // registered as interfaces; any other kind of definition is
                                    // skipped.
                                    EmittedMethod emitted = definition as EmittedMethod;
                                    if (emitted != null)
                                    {
                                        registrar.AddInterfaces(new[] { emitted });
                                        // Recording the interface here is what enables the
                                        // inherited-name filtering below; if the list stays empty,
                                        // no own property is dropped.
                                        interfaces.Add(emitted);
                                    }
                                }
                            }
                        }
                    });
                }
            }

            // Collects every property name declared by bases that stay interfaces, so this schema
            // does not redeclare them. It walks the original BaseTypes, skips inlined and
            // polymorphic names, and reads properties from components.Schemas rather than
            // TypeDefinitions.
            HashSet<string> inheritedNames = new HashSet<string>();
            if (interfaces.Any() && schema.ObjectInfo?.BaseTypes != null)
            {
                foreach (string baseName in schema.ObjectInfo.BaseTypes)
                {
                    if (inlinedBaseTypes.Contains(baseName) || polymorphicBaseTypes.Contains(baseName))
                    {
                        continue;
                    }
                    PathEntry baseSchema;
                    if (components.Schemas.TryGetValue(baseName, out baseSchema) && baseSchema.ObjectInfo?.Properties != null)
                    {
                        foreach (string key in baseSchema.ObjectInfo.Properties.Keys)
                        {
                            inheritedNames.Add(key);
                        }
                    }
                }
            }

            // A schema with no ObjectInfo or no properties starts from an empty map, which ends in
            // the early return below unless bases add properties.
            Dictionary<string, Section> ownProperties = schema.ObjectInfo?.Properties ?? new Dictionary<string, Section>();
            Dictionary<string, Section> properties = new Dictionary<string, Section>();
            foreach (KeyValuePair<string, Section> pair in ownProperties)
            {
                // For example, own properties {id, name, color} with an interface base that
                // declares {id, name} leave only {color}.
                if (!interfaces.Any() || !inheritedNames.Contains(pair.Key))
                {
                    properties[pair.Key] = pair.Value;
                }
            }

            // Starts from the schema's own required names; the merge stage adds the required names
            // of every merged base to the same set.
            HashSet<string> required = new HashSet<string>(schema.ObjectInfo?.Required ?? new List<string>());
            // Merges all bases when mergeAllBaseTypes is set; otherwise it merges only those
            // marked polymorphic or inlined above.
            if ((mergeAllBaseTypes || polymorphicBaseTypes.Any() || inlinedBaseTypes.Any()) && schema.ObjectInfo?.BaseTypes != null)
            {
                foreach (string baseName in schema.ObjectInfo.BaseTypes)
                {
                    if (!mergeAllBaseTypes && !polymorphicBaseTypes.Contains(baseName) && !inlinedBaseTypes.Contains(baseName))
                    {
                        continue;
                    }
                    PathEntry baseSchema;
                    // A base with no entry in components.Schemas contributes neither properties
                    // nor required names.
                    if (!components.Schemas.TryGetValue(baseName, out baseSchema))
                    {
                        continue;
                    }
                    if (baseSchema.ObjectInfo?.Properties != null)
                    {
                        foreach (KeyValuePair<string, Section> pair in baseSchema.ObjectInfo.Properties)
                        {
                            // Existing keys are never overwritten. Own properties win over base
                            // ones, and an earlier base in BaseTypes wins over a later one. If A
                            // and C both declare "status", the definition from A is kept.
                            if (!properties.ContainsKey(pair.Key))
                            {
                                properties[pair.Key] = pair.Value;
                            }
                        }
                    }
                    if (baseSchema.ObjectInfo?.Required != null)
                    {
                        // Required names from a base are added even when the matching property
                        // came from this schema's own definition.
                        foreach (string requiredName in baseSchema.ObjectInfo.Required)
                        {
                            required.Add(requiredName);
                        }
                    }
                }
            }

            // With no properties left, no imports or properties are configured; the registrar
            // configuration above has already been made by then.
            if (!properties.Any())
            {
                return;
            }

            // Each shared types file that exists is imported, whether or not a property of this
            // schema refers to it.
            selector.Configure((ISourceWriter writer) =>
            {
                if (components.AliasTypesFile != null)
                {
                    writer.AddImport(components.AliasTypesFile);
                }
                if (components.DictionaryTypesFile != null)
                {
                    writer.AddImport(components.DictionaryTypesFile);
                }
                if (components.UnionTypesFile != null)
                {
                    writer.AddImport(components.UnionTypesFile);
                }
            });
            // Every property is written with the same merged required set, which decides its
            // optional flag inside WriteProperty.
            selector.Configure((IParameterRuleBuilder builder) =>
            {
                foreach (KeyValuePair<string, Section> pair in properties)
                {
                    WriteProperty(builder, pair.Key, pair.Value, required);
                }
            });
        }

        /// <summary>
        /// Writes one property by trying the cases of its branch in order and returning after the
        /// first that writes. Some branches end with no case matched: a primitive whose type cannot
        /// be resolved, or an unregistered union reference. In those cases nothing is written for
        /// the property. It throws only when an array, dictionary or plain property carries no type
        /// information at all.
        /// </summary>
        private void WriteProperty(IParameterRuleBuilder builder, string name, Section property, HashSet<string> required)
        {
            // The quoted name is only for output; the raw name is still used for the required
            // lookup and in exception messages.
            string propertyName = propertyNameQuoter.QuotePropertyName(name);
            // A field is optional unless it is listed as required or IsRequired is set.
            bool optional = !(required.Contains(name) || property.IsRequired);

            // IsArray selects the list branch; the checks inside run from most specific to most
            // general, and the first match returns.
            if (property.IsArray)
            {
                // Items described by a schema entry take the lookup path below; without one, only
                // the ItemTypeName string is available.
                PathEntry items = property.ItemType;
                if (items != null)
                {
                    // A registered type definition is checked before the item kind, so it wins
                    // whatever kind the items have.
                    if (!string.IsNullOrEmpty(items.FullReference) && components.TypeDefinitions.ContainsKey(items.FullReference))
                    {
                        TypeScriptTypeWriters.WriteArrayReferenceProperty(builder, propertyName, components.TypeDefinitions[items.FullReference], property.IsNullable, optional);
                        return;
                    }
                    // Registered union, alias and dictionary types are bound by their registered
                    // name (Item1), resolved through primitiveMapper and written with a trailing
                    // [].
                    if (items.Info == SchemaKind.Union && !string.IsNullOrEmpty(items.FullReference) && components.UnionTypes.ContainsKey(items.FullReference))
                    {
                        var unionType = components.UnionTypes[items.FullReference];
                        builder.AddTemplatedProperty(propertyName, "$unionType[]", writer => BindType(writer, "$unionType", primitiveMapper.ResolveTypeReference(unionType.Item1)), null, optional);
                        return;
                    }
                    if (items.Info == SchemaKind.Alias && !string.IsNullOrEmpty(items.FullReference) && components.AliasTypes.ContainsKey(items.FullReference))
                    {
                        var aliasType = components.AliasTypes[items.FullReference];
                        builder.AddTemplatedProperty(propertyName, "$aliasType[]", writer => BindType(writer, "$aliasType", primitiveMapper.ResolveTypeReference(aliasType.Item1)), null, optional);
                        return;
                    }
                    if (items.Info == SchemaKind.Dictionary && !string.IsNullOrEmpty(items.FullReference) && components.DictionaryTypes.ContainsKey(items.FullReference))
                    {
                        var dictionaryType = components.DictionaryTypes[items.FullReference];
                        builder.AddTemplatedProperty(propertyName, "$dictType[]", writer => BindType(writer, "$dictType", primitiveMapper.ResolveTypeReference(dictionaryType.Item1)), null, optional);
                        return;
                    }
                    if (items.Info == SchemaKind.Dictionary && items.DictionaryInfo != null)
                    {
                        // The value type name is produced by the template renderer from
                        // DictionaryInfo with no template arguments; keys are bound to string.
                        string valueTypeName = templateRenderer.ResolveTypeName(items.DictionaryInfo, new Dictionary<string, object>());
                        builder.AddTemplatedProperty(propertyName, "{ [key: $keyType]: $valueType }[]", writer =>
                        {
                            writer.Bind("$keyType", typeof(string));
                            BindType(writer, "$valueType", primitiveMapper.ResolveTypeReference(valueTypeName));
                        }, null, optional);
                        return;
                    }
                    // Arrays whose items are themselves arrays, or objects carrying array info,
                    // are written by WriteArrayItemProperty.
                    if (items.Info == SchemaKind.Array || (items.Info == SchemaKind.Object && items.ArrayInfo != null))
                    {
                        WriteArrayItemProperty(builder, propertyName, items, property.IsNullable, optional);
                        return;
                    }
                    if (items.Info == SchemaKind.Primitive)
                    {
                        // ResolveSchemaType may return null; the check then falls through to the
                        // Any case, and if that does not match either, nothing is written.
                        Type itemType = typeMapper.ResolveSchemaType(items);
                        if (itemType != null)
                        {
                            TypeScriptTypeWriters.WriteArrayTypeProperty(builder, propertyName, itemType, property.IsNullable, optional);
                            return;
                        }
                    }
                    // Free-form and untyped items (the generic "object") are written as object.
                    if (items.Info == SchemaKind.Any)
                    {
                        TypeScriptTypeWriters.WriteArrayTypeProperty(builder, propertyName, typeof(object), property.IsNullable, optional);
                        return;
                    }
                }
                else
                {
                    // Without an items schema, the item type comes from ItemTypeName alone.
                    if (!string.IsNullOrEmpty(property.ItemTypeName))
                    {
                        // A "dictionary" item name in any letter case becomes Record<string,
                        // any>[] without further resolution.
                        if (property.ItemTypeName.Equals("dictionary", StringComparison.OrdinalIgnoreCase))
                        {
                            builder.AddNamedProperty("Record<string, any>[]", propertyName, null, optional);
                            return;
                        }
                        string itemTypeName = typeMapper.ToTypeScriptName(property.ItemTypeName);
                        // ResolveTypeReference yields a CLR type, a type name string, or something
                        // else; the three cases below handle each, and the last is written as an
                        // object array.
                        object resolvedItem = primitiveMapper.ResolveTypeReference(itemTypeName);
                        Type resolvedItemType = resolvedItem as Type;
                        if (resolvedItemType != null)
                        {
                            TypeScriptTypeWriters.WriteArrayTypeProperty(builder, propertyName, resolvedItemType, property.IsNullable, optional);
                            return;
                        }
                        string resolvedItemName = resolvedItem as string;
                        if (resolvedItemName != null)
                        {
                            builder.AddTemplatedProperty(propertyName, "$itemType[]", writer => writer.Bind("$itemType", resolvedItemName, Array.Empty<IResolverSource>()), null, optional);
                            return;
                        }
                        TypeScriptTypeWriters.WriteArrayTypeProperty(builder, propertyName, typeof(object), property.IsNullable, optional);
                        return;
                    }
                    // Throws when an array has neither an items schema nor an item type name.
                    throw new InvalidOperationException("Array property '" + name + "' has no item type information. This indicates incomplete type extraction from the OpenAPI schema.");
                }
                return;
            }

            // IsDictionary selects the map branch; keys are always written as string.
            if (property.IsDictionary)
            {
                // Dictionary values follow the same order of checks as array items: type
                // definition first, then registered union and alias, then primitive.
                PathEntry values = property.DictionaryValueType;
                if (values != null)
                {
                    // A registered value definition becomes a record keyed by string whose values
                    // refer to that definition.
                    if (!string.IsNullOrEmpty(values.FullReference) && components.TypeDefinitions.ContainsKey(values.FullReference))
                    {
                        IMetadataBag valueDefinition = components.TypeDefinitions[values.FullReference];
                        TypeScriptTypeWriters.WriteRecordReferenceProperty(builder, propertyName, typeof(string), valueDefinition, property.IsNullable, optional);
                        return;
                    }
                    if (values.Info == SchemaKind.Union && !string.IsNullOrEmpty(values.FullReference) && components.UnionTypes.ContainsKey(values.FullReference))
                    {
                        var unionValue = components.UnionTypes[values.FullReference];
                        builder.AddTemplatedProperty(propertyName, "{ [key: $keyType]: $valueType }", writer =>
                        {
                            writer.Bind("$keyType", typeof(string));
                            BindType(writer, "$valueType", primitiveMapper.ResolveTypeReference(unionValue.Item1));
                        }, null, optional);
                        return;
                    }
                    if (values.Info == SchemaKind.Alias && !string.IsNullOrEmpty(values.FullReference) && components.AliasTypes.ContainsKey(values.FullReference))
                    {
                        var aliasValue = components.AliasTypes[values.FullReference];
                        builder.AddTemplatedProperty(propertyName, "{ [key: $keyType]: $valueType }", writer =>
                        {
                            writer.Bind("$keyType", typeof(string));
                            BindType(writer, "$valueType", primitiveMapper.ResolveTypeReference(aliasValue.Item1));
                        }, null, optional);
                        return;
                    }
                    // A primitive value whose type cannot be resolved is not handled by the
                    // non-primitive cases below, so nothing is written for it.
                    if (values.Info == SchemaKind.Primitive)
                    {
                        Type valueType = typeMapper.ResolveSchemaType(values);
                        if (valueType != null)
                        {
                            TypeScriptTypeWriters.WriteRecordTypeProperty(builder, propertyName, typeof(string), valueType, property.IsNullable, optional);
                            return;
                        }
                    }
                    else
                    {
                        if (values.Info == SchemaKind.Union)
                        {
                            // When the union is not registered under its reference, the code looks
                            // for a registered union whose name equals the formatted tag name of
                            // the value schema. A default pair from FirstOrDefault has a null Key,
                            // which the empty check rejects.
                            if (values.FullReference == null || !components.UnionTypes.ContainsKey(values.FullReference))
                            {
                                string tagName = nameFormatter.FormatTagName(values.Name);
                                var match = components.UnionTypes.FirstOrDefault(pair => pair.Value.Item1 == tagName);
                                if (!string.IsNullOrEmpty(match.Key))
                                {
                                    var matchedUnion = match.Value;
                                    builder.AddTemplatedProperty(propertyName, "{ [key: $keyType]: $valueType }", writer =>
                                    {
                                        writer.Bind("$keyType", typeof(string));
                                        BindType(writer, "$valueType", primitiveMapper.ResolveTypeReference(matchedUnion.Item1));
                                    }, null, optional);
                                    return;
                                }
                            }
                            if (values.FullReference != null && components.UnionTypes.ContainsKey(values.FullReference))
                            {
                                var knownUnion = components.UnionTypes[values.FullReference];
                                builder.AddTemplatedProperty(propertyName, "{ [key: $keyType]: $valueType }", writer =>
                                {
                                    writer.Bind("$keyType", typeof(string));
                                    BindType(writer, "$valueType", primitiveMapper.ResolveTypeReference(knownUnion.Item1));
                                }, null, optional);
                                return;
                            }
                            // Last union fallback: the formatted tag name is bound directly,
                            // through primitiveMapper, even when no registered union carries that
                            // name.
                            string unionValueName = nameFormatter.FormatTagName(values.Name);
                            builder.AddTemplatedProperty(propertyName, "{ [key: $keyType]: $valueType }", writer =>
                            {
                                writer.Bind("$keyType", typeof(string));
                                BindType(writer, "$valueType", primitiveMapper.ResolveTypeReference(unionValueName));
                            }, null, optional);
                            return;
                        }
                        // Object values with no registered definition are written as { [key:
                        // string]: object }.
                        if (values.Info == SchemaKind.Object)
                        {
                            builder.AddTemplatedProperty(propertyName, "{ [key: $keyType]: $valueType }", writer =>
                            {
                                writer.Bind("$keyType", typeof(string));
                                writer.Bind("$valueType", typeof(object));
                            }, null, optional);
                            return;
                        }
                        // Any other value kind is referred to by its formatted schema name,
                        // resolved through primitiveMapper.
                        string valueSchemaName = nameFormatter.FormatSchemaName(values.Name);
                        builder.AddTemplatedProperty(propertyName, "{ [key: $keyType]: $valueType }", writer =>
                        {
                            writer.Bind("$keyType", typeof(string));
                            BindType(writer, "$valueType", primitiveMapper.ResolveTypeReference(valueSchemaName));
                        }, null, optional);
                        return;
                    }
                }
                else
                {
                    // Without a value schema, the converted DictionaryValueTypeName is
                    // concatenated into a literal Record<string, T> type.
                    if (!string.IsNullOrEmpty(property.DictionaryValueTypeName))
                    {
                        string valueTypeName = typeMapper.ToTypeScriptName(property.DictionaryValueTypeName);
                        builder.AddNamedProperty("Record<string, " + valueTypeName + ">", propertyName, null, optional);
                        return;
                    }
                    // Throws when a dictionary has neither a value schema nor a value type name.
                    throw new InvalidOperationException("Dictionary property '" + name + "' has no value type information. This indicates incomplete type extraction from the OpenAPI schema.");
                }
                return;
            }

            // A resolved type reference is handled below; without one, the property's own Name
            // serves as the type name.
            PathEntry reference = property.ResolvedType;
            if (reference != null)
            {
                // IsExpandable fields can hold either the id string or the full type, so they are
                // written as "string | Type", plus the Deleted variant when one exists.
                if (property.IsExpandable)
                {
                    // Every expandable case passes false for the optional flag, so these
                    // properties are never marked optional whatever the required set holds. A
                    // registered union is written as the union alone, with no string alternative.
                    if (reference.Info == SchemaKind.Union && !string.IsNullOrEmpty(reference.FullReference) && components.UnionTypes.ContainsKey(reference.FullReference))
                    {
                        var unionReference = components.UnionTypes[reference.FullReference];
                        builder.AddTemplatedProperty(propertyName, "$unionType", writer => BindType(writer, "$unionType", primitiveMapper.ResolveTypeReference(unionReference.Item1)), null, false);
                        return;
                    }
                    if (!string.IsNullOrEmpty(reference.FullReference) && components.TypeDefinitions.ContainsKey(reference.FullReference))
                    {
                        IMetadataBag referenceDefinition = components.TypeDefinitions[reference.FullReference];
                        string referenceSchemaName = nameFormatter.FormatSchemaName(reference.Name);
                        // For example, a reference named "customer" that formats to "Customer"
                        // gives "DeletedCustomer". The Deleted variant is added to the type only
                        // if DeletedTypeExists finds it.
                        string deletedReferenceName = GetDeletedName(referenceSchemaName);
                        if (DeletedTypeExists(deletedReferenceName))
                        {
                            builder.AddTemplatedProperty(propertyName, "string | $type | $deleted", writer =>
                            {
                                writer.Bind("$type", referenceDefinition);
                                writer.Bind("$deleted", deletedReferenceName, Array.Empty<IResolverSource>());
                            }, null, false);
                            return;
                        }
                        builder.AddTemplatedProperty(propertyName, "string | $type", writer => writer.Bind("$type", referenceDefinition), null, false);
                        return;
                    }
                    string formattedName = nameFormatter.FormatSchemaName(reference.Name);
                    // Union definitions are looked up here by the formatted schema name; the
                    // branch without a resolved type uses the formatted tag name instead.
                    if (components.UnionTypeDefinitions.ContainsKey(formattedName))
                    {
                        IMetadataBag unionDefinition = components.UnionTypeDefinitions[formattedName];
                        builder.AddTemplatedProperty(propertyName, "$unionType", writer => writer.Bind("$unionType", unionDefinition), null, false);
                        return;
                    }
                    // GetExpandedTypeName returns either a registered name or a literal "string |
                    // X" text. Either one is bound through primitiveMapper.
                    string expandedTypeName = GetExpandedTypeName(reference);
                    builder.AddTemplatedProperty(propertyName, "$expandedType", writer => BindType(writer, "$expandedType", primitiveMapper.ResolveTypeReference(expandedTypeName)), null, false);
                    return;
                }

                if (!string.IsNullOrEmpty(reference.FullReference) && components.TypeDefinitions.ContainsKey(reference.FullReference))
                {
                    IMetadataBag definition = components.TypeDefinitions[reference.FullReference];
                    // Generic references are written with concrete type arguments when possible;
                    // otherwise the plain definition below is used.
                    if (property.IsGenericReference && property.GenericTypeId != null)
                    {
                        if (property.GenericArgumentIds?.Count > 0)
                        {
                            // Generic type and argument ids are turned into schema keys by
                            // prefixing "#/components/schemas/".
                            string genericKey = "#/components/schemas/" + property.GenericTypeId;
                            IMetadataBag genericBag;
                            if (components.TypeDefinitions.TryGetValue(genericKey, out genericBag))
                            {
                                Builders.Properties.SchemaDefinition genericDefinition = genericBag as Builders.Properties.SchemaDefinition;
                                if (genericDefinition != null)
                                {
                                    List<IMetadataBag> typeArguments = new List<IMetadataBag>();
                                    foreach (string tag in property.GenericArgumentIds)
                                    {
                                        string argumentKey = "#/components/schemas/" + tag;
                                        IMetadataBag typeArgument;
                                        if (components.TypeDefinitions.TryGetValue(argumentKey, out typeArgument))
                                        {
                                            typeArguments.Add(typeArgument);
                                        }
                                    }
                                    // Every argument id must resolve. For example, ids [a, b] with
                                    // only a found give a count of 1 against 2, and the
                                    // unparameterized definition is written instead.
                                    if (typeArguments.Count == property.GenericArgumentIds.Count)
                                    {
                                        Builders.Properties.ResolvedDefinition resolvedDefinition;
                                        // Builds a definition with the type arguments applied, in
                                        // the same order as GenericArgumentIds.
                                        schemaDefinition.ResolveDefinition(genericDefinition, typeArguments.ToArray(), out resolvedDefinition);
                                        TypeScriptTypeWriters.WriteReferenceProperty(builder, propertyName, resolvedDefinition, property.IsNullable, optional);
                                        return;
                                    }
                                }
                            }
                        }
                    }
                    TypeScriptTypeWriters.WriteReferenceProperty(builder, propertyName, definition, property.IsNullable, optional);
                    return;
                }

                // A union reference that is not registered under its FullReference leaves this
                // branch with nothing written.
                if (reference.Info == SchemaKind.Union)
                {
                    if (!string.IsNullOrEmpty(reference.FullReference) && components.UnionTypes.ContainsKey(reference.FullReference))
                    {
                        var unionType = components.UnionTypes[reference.FullReference];
                        TypeScriptTypeWriters.WriteCustomProperty(builder, propertyName, "$unionType", property.IsNullable, writer => BindType(writer, "$unionType", primitiveMapper.ResolveTypeReference(unionType.Item1)), optional);
                        return;
                    }
                }
                else
                {
                    if (reference.Info == SchemaKind.Alias && !string.IsNullOrEmpty(reference.FullReference) && components.AliasTypes.ContainsKey(reference.FullReference))
                    {
                        var aliasType = components.AliasTypes[reference.FullReference];
                        TypeScriptTypeWriters.WriteCustomProperty(builder, propertyName, "$aliasType", property.IsNullable, writer => BindType(writer, "$aliasType", primitiveMapper.ResolveTypeReference(aliasType.Item1)), optional);
                        return;
                    }
                    if (reference.Info == SchemaKind.Dictionary && !string.IsNullOrEmpty(reference.FullReference) && components.DictionaryTypes.ContainsKey(reference.FullReference))
                    {
                        var dictionaryType = components.DictionaryTypes[reference.FullReference];
                        TypeScriptTypeWriters.WriteCustomProperty(builder, propertyName, "$dictType", property.IsNullable, writer => BindType(writer, "$dictType", primitiveMapper.ResolveTypeReference(dictionaryType.Item1)), optional);
                        return;
                    }
                    if (reference.Info == SchemaKind.Primitive)
                    {
                        // A primitive whose type cannot be resolved falls through to the Any
                        // check, and otherwise nothing is written.
                        Type referenceType = typeMapper.ResolveSchemaType(reference);
                        if (referenceType != null)
                        {
                            TypeScriptTypeWriters.WriteTypeProperty(builder, propertyName, referenceType, property.IsNullable, optional);
                            return;
                        }
                    }
                    // Free-form and untyped schemas (the generic "object") are written as object.
                    if (reference.Info == SchemaKind.Any)
                    {
                        TypeScriptTypeWriters.WriteTypeProperty(builder, propertyName, typeof(object), property.IsNullable, optional);
                        return;
                    }
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(property.Name))
                {
                    // Expandable properties without a resolved type look up union definitions by
                    // the formatted tag name of the property's Name.
                    if (property.IsExpandable)
                    {
                        string tagName = nameFormatter.FormatTagName(property.Name);
                        if (components.UnionTypeDefinitions.ContainsKey(tagName))
                        {
                            IMetadataBag unionDefinition = components.UnionTypeDefinitions[tagName];
                            builder.AddTemplatedProperty(propertyName, "$unionType", writer => writer.Bind("$unionType", unionDefinition), null, false);
                            return;
                        }
                        string expandedName = nameFormatter.FormatSchemaName(property.Name);
                        string deletedName = GetDeletedName(expandedName);
                        if (DeletedTypeExists(deletedName))
                        {
                            // The string alternative is bound from a placeholder set to
                            // typeof(string), not written as literal text as in the
                            // resolved-reference branch.
                            builder.AddTemplatedProperty(propertyName, "$string | $expanded | $deleted", writer =>
                            {
                                writer.Bind("$string", typeof(string));
                                BindType(writer, "$expanded", primitiveMapper.ResolveTypeReference(expandedName));
                                BindType(writer, "$deleted", primitiveMapper.ResolveTypeReference(deletedName));
                            }, null, false);
                            return;
                        }
                        builder.AddTemplatedProperty(propertyName, "$string | $expanded", writer =>
                        {
                            writer.Bind("$string", typeof(string));
                            BindType(writer, "$expanded", primitiveMapper.ResolveTypeReference(expandedName));
                        }, null, false);
                        return;
                    }
                    // The property Name is converted to a TypeScript name and resolved; whatever
                    // the result, BindType falls back to object for an unrecognised kind.
                    string typeName = typeMapper.ToTypeScriptName(property.Name);
                    object resolvedType = primitiveMapper.ResolveTypeReference(typeName);
                    TypeScriptTypeWriters.WriteCustomProperty(builder, propertyName, "$type", property.IsNullable, writer => BindType(writer, "$type", resolvedType), optional);
                    return;
                }
                // Throws when a property has no resolved type and no Name.
                throw new InvalidOperationException("Property '" + name + "' has no type information. This indicates incomplete type extraction from the OpenAPI schema.");
            }
        }

        /// <summary>
        /// Writes arrays whose items are themselves arrays. ArrayInfo.Condition describes the inner
        /// item. For example, items that are arrays of a primitive string give
        /// Array&lt;Array&lt;string&gt;&gt;, and deeper nesting is delegated to parameterBuilder
        /// starting at depth 0. Anything it cannot resolve becomes Array&lt;any&gt; or
        /// Array&lt;Array&lt;any&gt;&gt;.
        /// </summary>
        private void WriteArrayItemProperty(IParameterRuleBuilder builder, string name, PathEntry items, bool nullable, bool optional)
        {
            if (items == null || items.ArrayInfo == null)
            {
                builder.AddNamedProperty("Array<any>", name, null, optional);
                return;
            }
            PathEntry nested = items.ArrayInfo.Condition;
            // With no inner schema but an item type name, the name is resolved and written as a
            // single-level Array<T>.
            if (nested == null && !string.IsNullOrEmpty(items.ArrayInfo.ItemTypeName))
            {
                string itemTypeName = typeMapper.ToTypeScriptName(items.ArrayInfo.ItemTypeName);
                object resolvedItem = primitiveMapper.ResolveTypeReference(itemTypeName);
                builder.AddTemplatedProperty(name, "Array<$itemType>", writer => BindType(writer, "$itemType", resolvedItem), null, optional);
                return;
            }
            if (nested == null)
            {
                builder.AddNamedProperty("Array<any>", name, null, optional);
                return;
            }
            if (nested.Info == SchemaKind.Array || (nested.Info == SchemaKind.Object && nested.ArrayInfo != null))
            {
                // Three or more levels of nesting: the type text comes from ArrayTypeNameOrAny,
                // and WriteFormattedItemType binds its placeholders.
                string nestedTypeName = parameterBuilder.ArrayTypeNameOrAny(items, 0);
                builder.AddTemplatedProperty(name, "Array<" + nestedTypeName + ">", writer => parameterBuilder.WriteFormattedItemType(writer, items, 0), null, optional);
                return;
            }
            if (nested.Info == SchemaKind.Primitive)
            {
                Type itemType = typeMapper.ResolveSchemaType(nested);
                if (itemType != null)
                {
                    builder.AddTemplatedProperty(name, "Array<Array<$itemType>>", writer => writer.Bind("$itemType", itemType), null, optional);
                    return;
                }
                builder.AddNamedProperty("Array<Array<any>>", name, null, optional);
                return;
            }
            // An inner item that refers to a registered type definition is bound to that
            // definition inside two array levels.
            if (!string.IsNullOrEmpty(nested.FullReference) && components.TypeDefinitions.ContainsKey(nested.FullReference))
            {
                IMetadataBag itemDefinition = components.TypeDefinitions[nested.FullReference];
                builder.AddTemplatedProperty(name, "Array<Array<$itemType>>", writer => writer.Bind("$itemType", itemDefinition), null, optional);
                return;
            }
            builder.AddNamedProperty("Array<Array<any>>", name, null, optional);
        }

        /// <summary>
        /// Prefixes "Deleted", so "Customer" becomes "DeletedCustomer".
        /// </summary>
        private string GetDeletedName(string name)
        {
            return "Deleted" + name;
        }

        /// <summary>
        /// Looks for a variant in three places: a type definition keyed by the name with its first
        /// letter lowered, or a registered union or alias whose name matches exactly. For example,
        /// "DeletedCustomer" is checked as "#/components/schemas/deletedCustomer" and as a union or
        /// alias named "DeletedCustomer". name[0] requires a non-empty name, which the "Deleted"
        /// prefix from GetDeletedName guarantees in every call here.
        /// </summary>
        private bool DeletedTypeExists(string name)
        {
            string key = string.Format("#/components/schemas/{0}{1}", char.ToLowerInvariant(name[0]), name.Substring(1));
            return components.TypeDefinitions.ContainsKey(key)
                || components.UnionTypes.Any(pair => pair.Value.Item1 == name)
                || components.AliasTypes.Any(pair => pair.Value.Item1 == name);
        }

        /// <summary>
        /// Returns the formatted schema name alone when primitiveMapper knows it. Otherwise it
        /// returns the literal text "string | Name", followed by " | DeletedName" when that variant
        /// exists.
        /// </summary>
        private string GetExpandedTypeName(PathEntry reference)
        {
            string schemaName = nameFormatter.FormatSchemaName(reference.Name);
            if (primitiveMapper.IsRegisteredTypeName(schemaName))
            {
                return schemaName;
            }
            string expandedName = nameFormatter.FormatSchemaName(reference.Name);
            string deletedName = GetDeletedName(expandedName);
            if (DeletedTypeExists(deletedName))
            {
                return "string | " + expandedName + " | " + deletedName;
            }
            return "string | " + expandedName;
        }

        /// <summary>
        /// Decides whether a base blocks inlining. The base is found by comparing baseName with
        /// FullReference across AllSchemas, and the first match is used. A base with no match or no
        /// properties is not special.
        /// </summary>
        private bool HasSpecialProperties(string baseName)
        {
            PathEntry baseSchema = components.AllSchemas.FirstOrDefault(candidate => candidate.FullReference == baseName);
            if (baseSchema?.ObjectInfo?.Properties != null)
            {
                // Fields that are generic, carry a GenericTypeId, or point to a grouped or polymorphic
                // type make a parent special, which keeps all parents as interfaces.
                return baseSchema.ObjectInfo.Properties.Values.Any(candidate => candidate.IsGenericReference || !string.IsNullOrEmpty(candidate.GenericTypeId) || IsGroupedReference(candidate));
            }
            return false;
        }

        /// <summary>
        /// A property counts as grouped when its resolved type name equals some parameter group's
        /// TypeName, or when its resolved FullReference is a key in PolymorphicTypes. A missing
        /// resolved type or an empty name yields false.
        /// </summary>
        private bool IsGroupedReference(Section property)
        {
            if (property?.ResolvedType == null)
            {
                return false;
            }
            string referenceName = property.ResolvedType.Name;
            if (string.IsNullOrEmpty(referenceName))
            {
                return false;
            }
            if (components.ParameterGroups.Any(group => group.TypeName == referenceName))
            {
                return true;
            }
            return !string.IsNullOrEmpty(property.ResolvedType.FullReference) && components.PolymorphicTypes.ContainsKey(property.ResolvedType.FullReference);
        }

        /// <summary>
        /// Binds the placeholder according to the result of ResolveTypeReference: a CLR type as a
        /// type, a string as a named type with no resolver sources, and any other value, including
        /// null, as object.
        /// </summary>
        private static void BindType(ExpressionWriter writer, string placeholder, object resolved)
        {
            Type type = resolved as Type;
            if (type != null)
            {
                writer.Bind(placeholder, type);
                return;
            }
            string typeName = resolved as string;
            if (typeName != null)
            {
                writer.Bind(placeholder, typeName, Array.Empty<IResolverSource>());
                return;
            }
            writer.Bind(placeholder, typeof(object));
        }
    }
}
