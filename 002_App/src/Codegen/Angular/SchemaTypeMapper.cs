namespace Codegen.Angular
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using App.Documents;
    using Codegen.Core;
    using Microsoft.OpenApi.Any;
    using Microsoft.OpenApi.Models;

    /// <summary>
    /// Maps object-kind schemas to registry definitions. Schemas carrying oneOf or anyOf at the top
    /// are never registered here.
    /// </summary>
    internal class SchemaTypeMapper : ISchemaAttributor
    {
        private readonly ISchemaRegistry typeRegistry;
        private readonly ISchemaTypeMapper typeKindDetermination;
        private readonly IReferenceNamer schemaUtility;
        public SchemaTypeMapper(ISchemaRegistry typeRegistry, ISchemaTypeMapper typeKindDetermination, IReferenceNamer schemaUtility)
        {
            this.typeRegistry = typeRegistry ?? throw new ArgumentNullException(nameof(typeRegistry));
            this.typeKindDetermination = typeKindDetermination ?? throw new ArgumentNullException(nameof(typeKindDetermination));
            this.schemaUtility = schemaUtility ?? throw new ArgumentNullException(nameof(schemaUtility));
        }

        /// <summary>
        /// Order matters: oneOf and anyOf are rejected before the kind check, so only allOf
        /// composition reaches the composed path.
        /// </summary>
        public void ProcessSchema(string name, OpenApiSchema schema)
        {
            if (schema.OneOf?.Count > 0 || schema.AnyOf?.Count > 0)
            {
                return;
            }
            if (typeKindDetermination.DetermineKind(schema) != SchemaKind.Object)
            {
                return;
            }
            if (HasComposition(schema))
            {
                RegisterComposedDefinition(name, schema);
                return;
            }
            RegisterObjectDefinition(name, schema);
        }
        /// <summary>
        /// Names under the component prefix, including the webhook prefix, come from the reference
        /// itself. A title is used only for other references, and an empty title falls back to the
        /// reference.
        /// </summary>
        string ResolveDefinitionName(string reference, OpenApiSchema schema)
        {
            if (reference.StartsWith("#/components/schemas/webhooks_"))
            {
                return NameHelper.ToTypeName(reference);
            }
            if (reference.StartsWith("#/components/schemas/"))
            {
                return NameHelper.ToTypeName(reference);
            }
            if (string.IsNullOrEmpty(schema.Title))
            {
                return NameHelper.ToTypeName(reference);
            }
            return NameHelper.ToTypeName($"#/components/schemas/{schema.Title}");
        }
        void RegisterObjectDefinition(string name, OpenApiSchema schema)
        {
            var definitionName = ResolveDefinitionName(name, schema);
            // The x-expandableFields list marks properties as highlighted. Only string entries of
            // an array extension count; any other shape yields an empty set.
            var expandableFields = GetExpandableFields(schema);
            var properties = ExtractProperties(schema, definitionName, expandableFields);
            var document = new Document();
            document.Sections = properties;
            // A null required list becomes an empty list, so the document never holds null keys.
            document.Keys = schema.Required?.ToList() ?? new List<string>();
            document.AdditionalPropertiesAllowed = GetAdditionalPropertiesAllowed(schema);
            document.AdditionalPropertiesType = GetAdditionalPropertiesType(schema);
            document.MinProperties = schema.MinProperties;
            document.MaxProperties = schema.MaxProperties;
            document.DefaultValue = ConvertDefaultValue(schema.Default);
            document.IsNullable = schema.Nullable;
            document.Discriminator = BuildDiscriminator(schema);
            var definition = new PathEntry();
            definition.Name = definitionName;
            definition.FullReference = name;
            definition.Info = SchemaKind.Object;
            definition.ObjectInfo = document;
            typeRegistry.Register(name, definition, schema);
        }
        /// <summary>
        /// Like the plain object path, but adds allOf base references as aliases and merges inline
        /// allOf properties.
        /// </summary>
        void RegisterComposedDefinition(string name, OpenApiSchema schema)
        {
            // The returned list is discarded. Only the calls made while collecting member names
            // take effect.
            CollectCompositionTypeNames(schema);
            var definitionName = ResolveDefinitionName(name, schema);
            var expandableFields = GetExpandableFields(schema);
            var properties = ExtractProperties(schema, definitionName, expandableFields);
            var baseTypes = new List<string>();
            if (schema.AllOf != null)
            {
                foreach (var part in schema.AllOf)
                {
                    if (part.Reference != null)
                    {
                        // Prefers the V3 reference string and builds one from type and id only
                        // when that string is null.
                        var baseType = part.Reference.ReferenceV3 ?? schemaUtility.BuildComponentRef(part.Reference.Type, part.Reference.Id);
                        baseTypes.Add(baseType);
                    }
                    else if (part.Properties != null)
                    {
                        var partProperties = ExtractProperties(part, definitionName, expandableFields);
                        foreach (var property in partProperties)
                        {
                            // Properties declared directly on the schema win over same-named
                            // properties from inline allOf parts; among parts, the first one wins.
                            if (!properties.ContainsKey(property.Key))
                            {
                                properties[property.Key] = property.Value;
                            }
                        }
                    }
                }
            }
            var document = new Document();
            document.Sections = properties;
            document.Keys = schema.Required?.ToList() ?? new List<string>();
            document.AdditionalPropertiesAllowed = GetAdditionalPropertiesAllowed(schema);
            document.AdditionalPropertiesType = GetAdditionalPropertiesType(schema);
            document.MinProperties = schema.MinProperties;
            document.MaxProperties = schema.MaxProperties;
            document.DefaultValue = ConvertDefaultValue(schema.Default);
            document.IsNullable = schema.Nullable;
            document.Discriminator = BuildDiscriminator(schema);
            document.Aliases = baseTypes;
            var definition = new PathEntry();
            definition.Name = definitionName;
            definition.FullReference = name;
            definition.Info = SchemaKind.Object;
            definition.ObjectInfo = document;
            typeRegistry.Register(name, definition, schema);
        }
        private bool HasComposition(OpenApiSchema schema)
        {
            return schema.AllOf?.Count > 0 || schema.OneOf?.Count > 0 || schema.AnyOf?.Count > 0;
        }
        /// <summary>
        /// Nested arrays recurse with an "_Inner" suffix per level. For example, "Grid" holds
        /// "Grid_Inner", which holds "Grid_Inner_Inner".
        /// </summary>
        private PathEntry BuildArrayDefinition(string name, OpenApiSchema schema)
        {
            string itemType;
            if (schema.Items?.Type == "array")
            {
                var innerName = name + "_Inner";
                var innerDefinition = BuildArrayDefinition(innerName, schema.Items);
                // Find signals absence by throwing KeyNotFoundException, so the catch is the
                // "register if missing" branch. Existing entries are left untouched.
                try
                {
                    typeRegistry.Find(innerName);
                }
                catch (KeyNotFoundException)
                {
                    typeRegistry.Register(innerName, innerDefinition, schema.Items);
                }
                itemType = innerName;
            }
            else
            {
                // The "Item" suffix on the property name makes an inline object item map to
                // "dictionary" in ExtractPropertyTypeName.
                itemType = ExtractPropertyTypeName(schema.Items, name + "Item", name);
            }
            var definition = new PathEntry();
            definition.Name = NameHelper.ToTypeName(name);
            definition.FullReference = name;
            definition.Info = SchemaKind.Array;
            var rule = new ValidationRule();
            rule.ItemTypeName = itemType;
            rule.IsNullable = schema.Nullable;
            rule.MinItems = schema.MinItems;
            rule.MaxItems = schema.MaxItems;
            rule.UniqueItems = schema.UniqueItems;
            definition.ArrayInfo = rule;
            return definition;
        }
        /// <summary>
        /// Builds one section per property. Array properties carry their element type in ItemTypeName
        /// with a null Name; other properties carry Name. A Name that resolves empty throws.
        /// </summary>
        private Dictionary<string, Section> ExtractProperties(OpenApiSchema schema, string parentName = null, HashSet<string> expandableFields = null)
        {
            var result = new Dictionary<string, Section>();
            if (schema.Properties == null) return result;
            foreach (var entry in schema.Properties)
            {
                var propertyName = entry.Key;
                var propertySchema = entry.Value;
                var isRequired = schema.Required?.Contains(propertyName) ?? false;
                var isExpandable = expandableFields?.Contains(propertyName) ?? false;
                var section = new Section();
                section.IsRequired = isRequired;
                section.IsNullable = propertySchema.Nullable;
                section.IsExpandable = isExpandable;
                section.DefaultValue = ConvertDefaultValue(propertySchema.Default);
                section.Description = propertySchema.Description;
                section.Format = propertySchema.Format;
                // Only inline arrays take this path. A referenced array keeps the reference as its
                // Name and is still flagged read-only further down.
                if (propertySchema.Type == "array" && propertySchema.Reference == null)
                {
                    section.IsArray = true;
                    section.Name = null;
                    if (propertySchema.Items != null)
                    {
                        // This is called even for nested arrays, whose result is then unused, so
                        // it can register an "_ArrayType" entry as a side effect.
                        var itemType = ExtractPropertyTypeName(propertySchema.Items, propertyName + "Item", parentName);
                        if (propertySchema.Items != null && propertySchema.Items.Type == "array")
                        {
                            // For example, parent "Order" with property "lines" gives
                            // "Order_lines_NestedArray".
                            var nestedName = parentName + "_" + propertyName + "_NestedArray";
                            var nestedDefinition = BuildArrayDefinition(nestedName, propertySchema.Items);
                            try
                            {
                                typeRegistry.Find(nestedName);
                            }
                            catch (KeyNotFoundException)
                            {
                                typeRegistry.Register(nestedName, nestedDefinition, propertySchema.Items);
                            }
                            section.ItemTypeName = nestedName;
                        }
                        else if (itemType == "array")
                        {
                            section.ItemTypeName = "object";
                        }
                        else if (string.IsNullOrEmpty(itemType))
                        {
                            section.ItemTypeName = "object";
                        }
                        else
                        {
                            section.ItemTypeName = itemType;
                        }
                    }
                    else
                    {
                        section.ItemTypeName = "object";
                    }
                    if (string.IsNullOrEmpty(section.ItemTypeName))
                    {
                        section.ItemTypeName = "object";
                    }
                }
                else
                {
                    var typeName = ExtractPropertyTypeName(propertySchema, propertyName, parentName);
                    section.Name = typeName;
                    if (string.IsNullOrEmpty(section.Name))
                    {
                        throw new InvalidOperationException($"Property '{propertyName}' in '{parentName}' has null/empty TypeName. Could not determine property type from schema.");
                    }
                    section.IsArray = false;
                    section.ItemTypeName = null;
                    if (propertySchema.Reference != null && propertySchema.Type == "array")
                    {
                        section.IsArray = true;
                    }
                }
                // A schema that is an object with additionalProperties, no properties and no
                // reference is a dictionary. Its value type goes into Description and Name is
                // cleared.
                if (propertySchema.Type == "object" && propertySchema.AdditionalProperties != null && propertySchema.Properties == null && propertySchema.Reference == null)
                {
                    section.IsDictionary = true;
                    section.Name = null;
                    section.DictionaryValueTypeName = ExtractPropertyTypeName(propertySchema.AdditionalProperties, propertyName + "Value", parentName);
                }
                else if (section.Name == "dictionary")
                {
                    section.IsDictionary = true;
                    if (propertySchema.AdditionalProperties != null)
                    {
                        section.DictionaryValueTypeName = ExtractPropertyTypeName(propertySchema.AdditionalProperties, propertyName + "Value", parentName);
                    }
                    else if (propertySchema.AllOf?.Count > 0)
                    {
                        foreach (var part in propertySchema.AllOf)
                        {
                            if (part.AdditionalProperties != null)
                            {
                                section.DictionaryValueTypeName = ExtractPropertyTypeName(part.AdditionalProperties, propertyName + "Value", parentName);
                                break;
                            }
                        }
                        if (string.IsNullOrEmpty(section.DictionaryValueTypeName))
                        {
                            section.DictionaryValueTypeName = "object";
                        }
                    }
                    else
                    {
                        section.DictionaryValueTypeName = "object";
                    }
                }
                else
                {
                    section.IsDictionary = false;
                    section.DictionaryValueTypeName = null;
                }
                result[propertyName] = section;
            }
            return result;
        }
        /// <summary>
        /// The order of checks matters: reference, then union, allOf, array, object, primitive, and
        /// finally the fully empty schema that maps to "object". Anything else throws. A null
        /// schema throws ArgumentException.
        /// </summary>
        private string ExtractPropertyTypeName(OpenApiSchema schema, string propertyName = null, string parentName = null)
        {
            if (schema == null)
            {
                throw new ArgumentException("Property schema cannot be null when extracting property type name");
            }
            if (schema.Reference != null)
            {
                return schema.Reference.ReferenceV3 ?? schemaUtility.BuildComponentRef(schema.Reference.Type, schema.Reference.Id);
            }
            if (schema.OneOf?.Count > 0 || schema.AnyOf?.Count > 0)
            {
                return RegisterUnionType(schema, propertyName, parentName);
            }
            if (schema.AllOf?.Count > 0)
            {
                // A single-reference allOf is treated as an alias of that reference.
                if (schema.AllOf.Count == 1 && schema.AllOf[0].Reference != null)
                {
                    return schema.AllOf[0].Reference.ReferenceV3 ?? schemaUtility.BuildComponentRef(schema.AllOf[0].Reference.Type, schema.AllOf[0].Reference.Id);
                }
                if (typeKindDetermination.DetermineKind(schema) == SchemaKind.UnionType)
                {
                    return RegisterUnionType(schema, propertyName, parentName);
                }
                // The first member whose type is neither "dictionary" nor "object" wins. Otherwise
                // the first non-empty member type is used; if none, it throws.
                string firstType = null;
                foreach (var item in schema.AllOf)
                {
                    var itemType = ExtractPropertyTypeName(item, propertyName, parentName);
                    if (!string.IsNullOrEmpty(itemType) && firstType == null)
                    {
                        firstType = itemType;
                    }
                    if (!string.IsNullOrEmpty(itemType))
                    {
                        if (itemType != "dictionary" && itemType != "object")
                        {
                            return itemType;
                        }
                    }
                }
                if (!string.IsNullOrEmpty(firstType))
                {
                    return firstType;
                }
                throw new InvalidOperationException($"No type found for allOf property '{propertyName}' in '{parentName}'. AllOf composition did not produce a valid type.");
            }
            if (schema.Type == "array")
            {
                // A null parent or property falls back to "inline" or "array". For example, parent
                // "Pet" with property "tags" gives "Pet_tags_ArrayType". The name is reused if
                // already registered.
                var arrayName = (parentName ?? "inline") + "_" + (propertyName ?? "array") + "_ArrayType";
                try
                {
                    typeRegistry.Find(arrayName);
                    return arrayName;
                }
                catch (KeyNotFoundException)
                {
                    var arrayDefinition = BuildArrayDefinition(arrayName, schema);
                    typeRegistry.Register(arrayName, arrayDefinition, schema);
                    return arrayName;
                }
            }
            if (schema.Type == "object" || schema.Properties?.Count > 0)
            {
                if (schema.AdditionalProperties != null)
                {
                    if (schema.Properties == null || schema.Properties.Count == 0)
                    {
                        return "dictionary";
                    }
                }
                // Any object whose property name ends in "Item" becomes "dictionary" rather than a
                // named inline type, even when it has properties.
                if (propertyName?.EndsWith("Item") == true)
                {
                    return "dictionary";
                }
                var inlineName = GenerateInlineTypeName(schema, propertyName);
                RegisterInlineObject(inlineName, schema);
                return inlineName;
            }
            if (!string.IsNullOrEmpty(schema.Type))
            {
                return schemaUtility.MapSchemaType(schema.Type, schema.Format);
            }
            var noType = schema.Type == null;
            var noReference = schema.Reference == null;
            var noProperties = schema.Properties == null || schema.Properties.Count == 0;
            var noOneOf = schema.OneOf == null || schema.OneOf.Count == 0;
            var noAnyOf = schema.AnyOf == null || schema.AnyOf.Count == 0;
            var noAllOf = schema.AllOf == null || schema.AllOf.Count == 0;
            var noItems = schema.Items == null;
            var noAdditionalProperties = schema.AdditionalProperties == null;
            if (noType && noReference && noProperties && noOneOf && noAnyOf && noAllOf && noItems && noAdditionalProperties)
            {
                return "object";
            }
            throw new InvalidOperationException($"Cannot extract property type for '{propertyName}' in '{parentName}'. Unexpected schema structure that doesn't match any known patterns.");
        }
        /// <summary>
        /// oneOf takes precedence over anyOf, which takes precedence over allOf. A single-member
        /// oneOf or anyOf collapses to that member.
        /// </summary>
        private string RegisterUnionType(OpenApiSchema schema, string propertyName = null, string parentName = null)
        {
            CompositionKind compositionKind;
            IList<OpenApiSchema> members;
            if (schema.OneOf?.Count > 0)
            {
                compositionKind = CompositionKind.OneOf;
                members = schema.OneOf;
            }
            else if (schema.AnyOf?.Count > 0)
            {
                compositionKind = CompositionKind.AnyOf;
                members = schema.AnyOf;
            }
            else if (schema.AllOf?.Count > 0)
            {
                compositionKind = CompositionKind.AllOf;
                members = schema.AllOf;
            }
            else
            {
                throw new NotSupportedException("Union schema must have OneOf, AnyOf, or AllOf composition");
            }
            if (compositionKind == CompositionKind.OneOf || compositionKind == CompositionKind.AnyOf)
            {
                if (members.Count == 1)
                {
                    var onlyMember = members[0];
                    return ResolveUnionMemberName(onlyMember);
                }
            }
            // A pair made of one reference and one empty object, with no properties and no
            // additionalProperties, collapses to the reference.
            if (compositionKind == CompositionKind.AnyOf || compositionKind == CompositionKind.OneOf)
            {
                if (members.Count == 2)
                {
                    var hasReference = false;
                    var hasEmptyObject = false;
                    OpenApiSchema referenceMember = null;
                    foreach (var item in members)
                    {
                        if (item.Reference != null)
                        {
                            hasReference = true;
                            referenceMember = item;
                        }
                        else if (item.Type == "object" && (item.Properties == null || item.Properties.Count == 0) && item.AdditionalProperties == null)
                        {
                            hasEmptyObject = true;
                        }
                    }
                    if (hasReference && hasEmptyObject && referenceMember != null)
                    {
                        return referenceMember.Reference.ReferenceV3 ?? schemaUtility.BuildComponentRef(referenceMember.Reference.Type, referenceMember.Reference.Id);
                    }
                }
            }
            // The name is derived from the property name when one exists; a union of other
            // members under a taken property name, from another parent, is named after its
            // parent too.
            var unionName = BuildUnionTypeName(schema, propertyName, parentName);
            try
            {
                var registered = typeRegistry.Find(unionName);
                if (!string.IsNullOrEmpty(propertyName) && !string.IsNullOrEmpty(parentName) && registered.UnionInfo?.Columns?.SequenceEqual(members.Select(ResolveUnionMemberName).Where(name => !string.IsNullOrEmpty(name))) == false)
                {
                    return RegisterUnionType(schema, parentName + schemaUtility.ToPascalCase(propertyName), parentName);
                }
                return unionName;
            }
            catch (KeyNotFoundException)
            {
            }
            var memberNames = new List<string>();
            foreach (var item in members)
            {
                var memberName = ResolveUnionMemberName(item);
                if (!string.IsNullOrEmpty(memberName))
                {
                    memberNames.Add(memberName);
                }
            }
            var layout = new TableLayout();
            layout.Columns = memberNames;
            // The member entries start as an empty list, distinct from the member names.
            layout.MemberTypes = new List<PathEntry>();
            layout.CompositionKind = compositionKind;
            layout.IsNullable = schema.Nullable;
            layout.Description = schema.Description;
            layout.DefaultValue = ConvertDefaultValue(schema.Default);
            var definition = new PathEntry();
            definition.Name = NameHelper.ToTypeName(unionName);
            definition.FullReference = unionName;
            definition.Info = SchemaKind.UnionType;
            definition.UnionInfo = layout;
            definition.ParentTypeName = parentName;
            typeRegistry.Register(unionName, definition, schema);
            return unionName;
        }
        /// <summary>
        /// Examples: property "status" with oneOf gives "StatusOneOf"; no property and two members
        /// A and B give "AOrB"; three or more give "OneOfA"; none gives "OneOfType".
        /// </summary>
        string BuildUnionTypeName(OpenApiSchema schema, string propertyName = null, string parentName = null)
        {
            var memberNames = new List<string>();
            IList<OpenApiSchema> members = null;
            var suffix = "";
            if (schema.OneOf?.Count > 0)
            {
                members = schema.OneOf;
                suffix = "OneOf";
            }
            else if (schema.AnyOf?.Count > 0)
            {
                members = schema.AnyOf;
                suffix = "AnyOf";
            }
            else if (schema.AllOf?.Count > 0)
            {
                members = schema.AllOf;
                suffix = "AllOf";
            }
            if (members != null)
            {
                foreach (var item in members)
                {
                    var memberName = ResolveUnionMemberName(item);
                    if (!string.IsNullOrEmpty(memberName))
                    {
                        var identifier = schemaUtility.ToIdentifier(memberName);
                        memberNames.Add(identifier);
                    }
                }
            }
            if (!string.IsNullOrEmpty(propertyName))
            {
                var identifier = schemaUtility.ToIdentifier(propertyName);
                return identifier + suffix;
            }
            else if (memberNames.Count == 2)
            {
                return memberNames[0] + "Or" + memberNames[1];
            }
            else if (memberNames.Count > 2)
            {
                return suffix + memberNames[0];
            }
            return suffix + "Type";
        }
        /// <summary>
        /// Returns a full component path for references and the bare type for primitives. Inline
        /// arrays, objects and nested unions are registered as a side effect.
        /// </summary>
        string ResolveUnionMemberName(OpenApiSchema schema)
        {
            if (schema.Reference != null)
            {
                var id = schema.Reference.Id;
                if (!string.IsNullOrEmpty(id))
                {
                    return $"#/components/schemas/{id}";
                }
            }
            if (!string.IsNullOrEmpty(schema.Type) && IsPrimitiveType(schema.Type))
            {
                return schema.Type;
            }
            if (schema.Type == "array" && schema.Items != null)
            {
                // Inline array members are named after their element type, and an existing entry
                // under that name is reused.
                var elementTypeName = ExtractPropertyTypeName(schema.Items);
                var arrayName = BuildArrayTypeName(schema, "InlineMember" + schemaUtility.ToIdentifier(elementTypeName));
                try
                {
                    typeRegistry.Find(arrayName);
                }
                catch (KeyNotFoundException)
                {
                    RegisterArrayDefinition(arrayName, schema, elementTypeName);
                }
                return arrayName;
            }
            if (schema.Type == "object" || schema.Properties?.Count > 0)
            {
                var inlineName = GenerateInlineTypeName(schema, "UnionMember");
                RegisterInlineObject(inlineName, schema);
                return inlineName;
            }
            if (schema.OneOf?.Count > 0 || schema.AnyOf?.Count > 0 || schema.AllOf?.Count > 0)
            {
                return RegisterUnionType(schema, "NestedMember");
            }
            // Unlike ExtractPropertyTypeName, empty composition lists do not count as absent here,
            // so such schemas return "any".
            if (schema != null && schema.Type == null && schema.Reference == null && schema.Properties == null && schema.OneOf == null && schema.AnyOf == null && schema.AllOf == null)
            {
                return "object";
            }
            return "any";
        }
        bool IsPrimitiveType(string type)
        {
            return type == "string"
                || type == "number"
                || type == "integer"
                || type == "boolean";
        }
        List<string> CollectCompositionTypeNames(OpenApiSchema schema)
        {
            var result = new List<string>();
            if (schema.AllOf?.Count > 0)
            {
                foreach (var member in schema.AllOf)
                {
                    var typeName = GetCompositionMemberTypeName(member);
                    if (!string.IsNullOrEmpty(typeName))
                    {
                        result.Add(typeName);
                    }
                }
            }
            if (schema.OneOf?.Count > 0)
            {
                foreach (var member in schema.OneOf)
                {
                    var typeName = GetCompositionMemberTypeName(member);
                    if (!string.IsNullOrEmpty(typeName))
                    {
                        result.Add(typeName);
                    }
                }
            }
            if (schema.AnyOf?.Count > 0)
            {
                foreach (var member in schema.AnyOf)
                {
                    var typeName = GetCompositionMemberTypeName(member);
                    if (!string.IsNullOrEmpty(typeName))
                    {
                        result.Add(typeName);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Returns the bare reference id, not the full path ResolveUnionMemberName returns.
        /// </summary>
        string GetCompositionMemberTypeName(OpenApiSchema schema)
        {
            if (schema == null)
            {
                return null;
            }
            if (schema.Reference != null)
            {
                return schema.Reference.Id;
            }
            if (!string.IsNullOrEmpty(schema.Type))
            {
                if (schema.Type == "object" && (schema.Properties == null || schema.Properties.Count == 0) && schema.AdditionalProperties == null)
                {
                    return "object";
                }
                return schemaUtility.MapSchemaType(schema.Type, schema.Format);
            }
            if (schema != null && schema.Type == null && schema.Reference == null && schema.Properties == null && schema.OneOf == null && schema.AnyOf == null && schema.AllOf == null)
            {
                return "object";
            }
            return "any";
        }
        /// <summary>
        /// An explicit additionalProperties schema always reports true, whatever the allowed flag
        /// says.
        /// </summary>
        bool? GetAdditionalPropertiesAllowed(OpenApiSchema schema)
        {
            if (schema.AdditionalProperties == null)
            {
                return schema.AdditionalPropertiesAllowed;
            }
            return true;
        }
        string GetAdditionalPropertiesType(OpenApiSchema schema)
        {
            // When additional properties are disallowed there is no value type, even if a schema
            // is present.
            if (!schema.AdditionalPropertiesAllowed)
            {
                return null;
            }
            if (schema.AdditionalProperties == null)
            {
                if (schema.AdditionalPropertiesAllowed)
                {
                    return "object";
                }
                return null;
            }
            return ExtractPropertyTypeName(schema.AdditionalProperties);
        }
        /// <summary>
        /// Object defaults are kept as structured values and primitives give their value. All
        /// other defaults are flattened to strings through ToString.
        /// </summary>
        object ConvertDefaultValue(IOpenApiAny value)
        {
            if (value == null)
            {
                return null;
            }
            if (value is OpenApiObject objectValue)
            {
                return objectValue;
            }
            return value switch
            {
                OpenApiString primitive => primitive.Value,
                OpenApiInteger primitive => primitive.Value,
                OpenApiLong primitive => primitive.Value,
                OpenApiFloat primitive => primitive.Value,
                OpenApiDouble primitive => primitive.Value,
                OpenApiBoolean primitive => primitive.Value,
                _ => value.ToString()
            };
        }
        string BuildArrayTypeName(OpenApiSchema schema, string baseName = null)
        {
            if (string.IsNullOrEmpty(baseName))
            {
                return "InlineArray";
            }
            var identifier = schemaUtility.ToIdentifier(baseName);
            return identifier + "Array";
        }
        void RegisterArrayDefinition(string name, OpenApiSchema schema, string itemType)
        {
            var rule = new ValidationRule();
            rule.ItemTypeName = itemType;
            rule.IsNullable = schema.Nullable;
            rule.MinItems = schema.MinItems;
            rule.MaxItems = schema.MaxItems;
            rule.UniqueItems = schema.UniqueItems;
            rule.DefaultValue = ConvertDefaultValue(schema.Default);
            var definition = new PathEntry();
            definition.Name = NameHelper.ToTypeName(name);
            definition.FullReference = name;
            definition.Info = SchemaKind.Array;
            definition.ArrayInfo = rule;
            typeRegistry.Register(name, definition, schema);
        }
        DiscriminatorDefinition BuildDiscriminator(OpenApiSchema schema)
        {
            if (schema.Discriminator == null)
            {
                return null;
            }
            var discriminator = new DiscriminatorDefinition();
            discriminator.PropertyName = schema.Discriminator.PropertyName;
            discriminator.Mapping = new Dictionary<string, string>();
            if (schema.Discriminator.Mapping != null)
            {
                foreach (var entry in schema.Discriminator.Mapping)
                {
                    discriminator.Mapping[entry.Key] = entry.Value;
                }
            }
            return discriminator;
        }
        HashSet<string> GetExpandableFields(OpenApiSchema schema)
        {
            var result = new HashSet<string>();
            if (schema.Extensions?.ContainsKey("x-expandableFields") == true)
            {
                if (schema.Extensions["x-expandableFields"] is OpenApiArray fields)
                {
                    foreach (var item in fields)
                    {
                        if (item is OpenApiString field)
                        {
                            result.Add(field.Value);
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// The name is chosen from the first matching rule: title, dictionary, id plus name, error
        /// or message, first property key, or plain object. For example, prefix null with first key
        /// "total" gives "InlineWithTotal".
        /// </summary>
        string GenerateInlineTypeName(OpenApiSchema schema, string prefix = null)
        {
            if (!string.IsNullOrEmpty(schema.Title))
            {
                return NameHelper.ToTypeName($"#/components/schemas/{schema.Title}");
            }
            // The value type is resolved only to register any inline types it contains; the result
            // is dropped.
            if (schema.AdditionalProperties != null)
            {
                ExtractPropertyTypeName(schema.AdditionalProperties);
                return $"{prefix ?? "Inline"}Dictionary";
            }
            if (schema.Properties?.Count > 0)
            {
                if (schema.Properties.ContainsKey("id") && schema.Properties.ContainsKey("name"))
                {
                    return $"{prefix ?? "Inline"}Entity";
                }
                if (schema.Properties.ContainsKey("error") || schema.Properties.ContainsKey("message"))
                {
                    return $"{prefix ?? "Inline"}Error";
                }
                // Depends on the order of the property dictionary, so reordering a schema's
                // properties can change the generated name.
                var firstProperty = schema.Properties.First();
                var identifier = schemaUtility.ToIdentifier(firstProperty.Key);
                return $"{prefix ?? "Inline"}With{identifier}";
            }
            return $"{prefix ?? "Inline"}Object";
        }
        /// <summary>
        /// The first registration under a name wins. Later, different schemas that produce the same
        /// inline name reuse it.
        /// </summary>
        void RegisterInlineObject(string name, OpenApiSchema schema)
        {
            try
            {
                typeRegistry.Find(name);
                return;
            }
            catch (KeyNotFoundException)
            {
            }
            var document = new Document();
            document.Sections = ExtractProperties(schema, name, null);
            document.Keys = schema.Required?.ToList() ?? new List<string>();
            document.AdditionalPropertiesAllowed = GetAdditionalPropertiesAllowed(schema);
            document.AdditionalPropertiesType = GetAdditionalPropertiesType(schema);
            document.MinProperties = schema.MinProperties;
            document.MaxProperties = schema.MaxProperties;
            document.DefaultValue = ConvertDefaultValue(schema.Default);
            document.IsNullable = schema.Nullable;
            document.Discriminator = BuildDiscriminator(schema);
            var definition = new PathEntry();
            definition.Name = NameHelper.ToTypeName(name);
            definition.FullReference = name;
            definition.Info = SchemaKind.Object;
            definition.ObjectInfo = document;
            typeRegistry.Register(name, definition, schema);
        }
    }
}
