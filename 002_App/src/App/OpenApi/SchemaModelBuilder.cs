/*
 * Turns OpenAPI schemas into PathEntry definitions and registers each one in the ISchemaRegistry,
 * covering unions, merged compositions, inline arrays, inline objects, dictionaries and allOf
 * intersections. EmitSchema is the entry point: it asks the type mapper for a SchemaKind and sends
 * union-like schemas to ProcessUnionType and composition objects to ProcessCompositionType. Those
 * methods turn each member or property into a type-name string through GetUnionMemberTypeName or
 * ProcessTypeReference. When either of these meets an inline array, object or nested union, it
 * registers that type and then returns its generated name. Inline type names are built from
 * context strings by the naming helpers, so one top-level schema can cause several Register calls,
 * with nested types registered before the schema that holds them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using App.Documents;
using Microsoft.OpenApi.Any;
using Microsoft.OpenApi.Models;

namespace App.OpenApi;

/// <summary>
/// Builds type models from OpenAPI schemas and registers them
/// </summary>
internal class SchemaModelBuilder(ISchemaRegistry typeGraph, ISchemaTypeMapper nameGenerator, Codegen.Core.FilterOptions options) : ISchemaCollector
{
    /// <summary>
    /// Called once for each named schema. Only the Union and Interface kinds from DetermineKind
    /// lead anywhere; any other kind registers nothing.
    /// </summary>
    public void EmitSchema(string name, OpenApiSchema schema)
    {
        var type = nameGenerator.DetermineKind(schema);

        // For Union, the first non-empty list among OneOf, AnyOf and AllOf is used and the others
        // are ignored, so a schema with both oneOf and allOf is treated as oneOf only.
        switch (type)
        {
            case SchemaKind.Union:
                if (schema.OneOf?.Count > 0)
                {
                    ProcessUnionType(name, schema, schema.OneOf, CompositionKind.OneOf);
                }
                else if (schema.AnyOf?.Count > 0)
                {
                    ProcessUnionType(name, schema, schema.AnyOf, CompositionKind.AnyOf);
                }
                else if (schema.AllOf?.Count > 0)
                {
                    ProcessUnionType(name, schema, schema.AllOf, CompositionKind.AllOf);
                }
                break;

            // For Interface, only OneOf and AnyOf are checked, so an allOf-only schema of this
            // kind registers nothing.
            case SchemaKind.Interface:
                if (schema.OneOf?.Count > 0)
                {
                    ProcessCompositionType(name, schema, schema.OneOf, "OneOf");
                }
                else if (schema.AnyOf?.Count > 0)
                {
                    ProcessCompositionType(name, schema, schema.AnyOf, "AnyOf");
                }
                break;
        }
    }

    /// <summary>
    /// Registers one of three shapes under typeName. It is a TypeReference alias when filtering
    /// leaves a single referenced member, a one-member UnionType alias for a lone primitive or
    /// reference, or otherwise a full Union whose TableLayout lists every resolved member.
    /// Resolving members can register inline types, so those reach the registry before the union
    /// does.
    /// </summary>
    private void ProcessUnionType(string typeName, OpenApiSchema schema, IList<OpenApiSchema> unionMembers,
        CompositionKind unionKind)
    {
        if (unionMembers == null || unionMembers.Count == 0)
        {
            return;
        }

        // Without a discriminator, try to exclude null types first
        if (unionKind == CompositionKind.AnyOf || unionKind == CompositionKind.OneOf)
        {
            // Null filtering applies only to oneOf and anyOf without a discriminator; with a
            // discriminator, or for allOf, every member is kept as given.
            var hasDiscriminator = schema.Discriminator != null;
            if (!hasDiscriminator)
            {
                var nonNullTypes = new List<OpenApiSchema>();
                // A member is dropped if it is any of these: a nullable object with no properties,
                // additionalProperties, composition or reference; a nullable schema with no type
                // and the same emptiness; or, when the union has more than one member, a
                // non-nullable empty object. Example: anyOf [{$ref: Pet}, {nullable: true}] keeps
                // only the Pet reference.
                foreach (var item in unionMembers)
                {
                    bool isNullType = false;

                    // Check for null type
                    if (item.Nullable && item is { Type: "object", Properties: null or { Count: 0 } } &&
                        item.AdditionalProperties == null && item.OneOf == null && item.AnyOf == null &&
                        item.AllOf == null &&
                        item.Reference == null)
                    {
                        isNullType = true;
                    }
                    else if (item.Nullable && item.Type == null &&
                             item is { Properties: null or { Count: 0 } } && item.AdditionalProperties == null &&
                             item.OneOf == null && item.AnyOf == null && item.AllOf == null && item.Reference == null)
                    {
                        isNullType = true;
                    }
                    // Also skip empty object types when other members exist
                    else if (!item.Nullable && item.Type == "object" &&
                             item is { Properties: null or { Count: 0 } } &&
                             item.AdditionalProperties == null && item.OneOf == null && item.AnyOf == null &&
                             item.AllOf == null && item.Reference == null && unionMembers.Count > 1)
                    {
                        isNullType = true;
                    }

                    if (!isNullType)
                    {
                        nonNullTypes.Add(item);
                    }
                }

                // If we've removed null types and still have types, use the filtered list
                if (nonNullTypes.Count < unionMembers.Count && nonNullTypes.Count > 0)
                {
                    // If only one type remains after removing null, convert to a simple type reference
                    if (nonNullTypes.Count == 1 && schema.Discriminator == null)
                    {
                        // The filtered list replaces the original only if something was removed
                        // and something remains. If every member was dropped, as with anyOf
                        // [{type: object, nullable: true}], the original list is used unchanged.
                        // When exactly one reference remains, an alias to it is registered and no
                        // union is built; the alias is nullable if either the union or that member
                        // is.
                        var singleType = nonNullTypes[0];
                        if (singleType.Reference != null)
                        {
                            // ReferenceV3 is preferred, and the path built from Id is used only
                            // when it is null. The alias Name is normalized from that path, while
                            // FullReference keeps typeName.
                            var refName = singleType.Reference.ReferenceV3 ??
                                          $"#/components/schemas/{singleType.Reference.Id}";
                            // Create an alias type that references the single non-null type
                            var aliasDef = new PathEntry
                            {
                                Name = NameHelper.Normalize(refName),
                                FullReference = typeName,
                                Info = SchemaKind.TypeReference,
                                ReferenceInfo = new ChoiceItem
                                {
                                    Code = refName,
                                    ReferenceId = singleType.Reference.Id,
                                    ReferenceType = TypeFlags.None,
                                    IsNullable = schema.Nullable || singleType.Nullable
                                }
                            };
                            typeGraph.Register(typeName, aliasDef, schema);
                            return; // Don't create a union type
                        }
                    }

                    // A single remaining member that is not a reference falls through to here and
                    // is handled as a one-member union below.
                    unionMembers = nonNullTypes;
                }
            }
        }

        // The index i is passed so that allOf members get distinct wrapper names. It counts every
        // member of the list, which may be the filtered one.
        var variants = new List<NamedTypeInfo>();

        int i = 0;
        foreach (var member in unionMembers)
        {
            var memberTypeName = GetUnionMemberTypeName(member, typeName, i++);
            if (string.IsNullOrEmpty(memberTypeName))
            {
                continue;
            }

            var displayName = memberTypeName;

            // Handle OpenAPI schema references vs type names
            if (memberTypeName.StartsWith("#/components/schemas/"))
            {
                // Description holds a display form and Name keeps the raw string.
                // "#/components/schemas/Pet" is shown as the normalized "Pet". Names outside the
                // five primitive names, including "object" and generated names, are shown
                // normalized, while "string" stays as it is.
                var schemaName = memberTypeName.Substring("#/components/schemas/".Length);
                displayName = NameHelper.Normalize(schemaName);
            }
            else if (!IsPrimitiveOrKnownType(memberTypeName))
            {
                displayName = NameHelper.Normalize(memberTypeName);
            }

            variants.Add(new NamedTypeInfo
            {
                Name = memberTypeName,
                Description = displayName,
                Type = null
            });
        }

        // With one variant, a oneOf or anyOf whose member is a schema path or primitive becomes a
        // UnionType that carries the name in AliasInfo. Example: oneOf [{type: string}] registers
        // an alias to "string". A lone allOf member, "object", or a lone generated array, object
        // or nested union name still gets the full Union below.
        var variantNames = variants.Select(v => v.Name).ToList();
        if (variantNames.Count == 1)
        {
            // Check if it's a primitive type that should be rendered directly
            bool isPrimitiveOrSimpleType = (unionKind == CompositionKind.OneOf || unionKind == CompositionKind.AnyOf)
                                           && (variantNames[0].StartsWith("#/") || IsPrimitiveOrKnownType(variantNames[0]));

            if (isPrimitiveOrSimpleType)
            {
                var rules = new ValidationRules
                {
                    AliasedTypeName = variantNames[0],
                    IsNullable = schema.Nullable,
                    Description = schema.Description
                };
                // Create a single-member union definition
                var unionTypeDef = new PathEntry
                {
                    Name = NameHelper.Normalize(typeName),
                    FullReference = typeName,
                    Info = SchemaKind.UnionType,
                    AliasInfo = rules
                };
                typeGraph.Register(typeName, unionTypeDef, schema);
                return;
            }
        }

        // Create union type definition
        var layout = new TableLayout
        {
            Rows = variants,
            Columns = variantNames,
            MemberTypes = new List<PathEntry>(),
            CompositionKind = unionKind,
            IsNullable = schema.Nullable,
            Description = schema.Description,
            DefaultValue = schema.Default?.ToString(),
            Discriminator = ConvertDiscriminator(schema)
        };

        // The full union keeps variants as Rows and their raw names as Columns in the same order.
        // MemberTypes is an empty list, the default is rendered with ToString and the
        // discriminator is copied by ConvertDiscriminator.
        var def = new PathEntry
        {
            Name = NameHelper.Normalize(typeName),
            FullReference = typeName,
            Info = SchemaKind.Union,
            UnionInfo = layout
        };

        typeGraph.Register(typeName, def, schema);
    }

    /// <summary>
    /// Resolves one member to a type-name string by checking, in this order: reference, primitive,
    /// empty object, array, object or properties, nested oneOf/anyOf, allOf, and finally "object".
    /// The array, object, nested union and allOf branches call Register before returning, so each
    /// call for an inline member registers again. A primitive member returns the name from
    /// options.MappedTypeName for its type and format, or its raw type when that gives null.
    /// </summary>
    private string? GetUnionMemberTypeName(OpenApiSchema member, string? unionName = null, int index = 0)
    {
        // Check if it's a reference
        if (member.Reference != null)
        {
            // A reference with an empty Id skips this branch and is judged by its other fields.
            var refId = member.Reference.Id;
            if (!string.IsNullOrEmpty(refId))
            {
                return $"#/components/schemas/{refId}";
            }
        }

        // Check if it's a primitive type
        if (!string.IsNullOrEmpty(member.Type) && IsPrimitiveOrKnownType(member.Type))
        {
            // A type mapping for the type and format names the primitive the member stands for.
            return options.MappedTypeName(member.Type, member.Format) ?? member.Type;
        }

        // Empty object types map to plain object
        if (member is { Type: "object", Properties: null or { Count: 0 } } &&
            member.AdditionalProperties == null)
        {
            // An object with no properties and no additionalProperties becomes plain "object" even
            // if it has oneOf, anyOf or allOf, because this check comes before the composition
            // branches.
            return "object";
        }

        // If it's an array, create array type
        if (member.Type == "array" && member.Items != null)
        {
            // For a union name that normalizes to "PetOption", ExtractMeaningfulNameFromContext
            // gives "Pet", so the context is "PetOption" and an array of strings becomes
            // "PetOptionStringArray". Without a meaningful name the context is "ArrayOption".
            var contextName = !string.IsNullOrEmpty(unionName) ? NameHelper.Normalize(unionName) : "";
            var meaningfulName = ExtractMeaningfulNameFromContext(contextName);
            var arrayContext = !string.IsNullOrEmpty(meaningfulName) ? meaningfulName + "Option" : "ArrayOption";
            var arrayTypeName = GenerateArrayTypeName(member, arrayContext);
            ProcessArrayType(arrayTypeName, member);
            return arrayTypeName;
        }

        // If it's an object with properties, create inline union member
        if (member.Type == "object" || member.Properties?.Count > 0)
        {
            // An object-typed member, or any member with properties, is named by
            // GenerateMeaningfulTypeName and registered through ProcessObjectType, which may
            // register it as a dictionary instead. Example: with meaningful name "Pet", properties
            // street and city give "PetStreetCity".
            var contextName = !string.IsNullOrEmpty(unionName) ? NameHelper.Normalize(unionName) : "";
            var meaningfulName = ExtractMeaningfulNameFromContext(contextName);
            var objectContext = !string.IsNullOrEmpty(meaningfulName) ? meaningfulName : "Option";

            var typeName = GenerateMeaningfulTypeName(member, objectContext);
            ProcessObjectType(typeName, member);
            return typeName;
        }

        // For nested unions, process them first
        if (member.OneOf?.Count > 0 || member.AnyOf?.Count > 0)
        {
            // A nested union gets a name from a GUID in "N" format (32 hex digits, no hyphens), so
            // the name differs on every run. It is passed back to EmitSchema, which routes it by
            // its own kind.
            var nestedName = $"NestedUnion_{Guid.NewGuid():N}";
            EmitSchema(nestedName, member);
            return nestedName;
        }

        // For allOf, create a specialized intersection wrapper
        if (member.AllOf?.Count > 0)
        {
            // Generate a name based on the union context
            var baseName = unionName;
            // An allOf member becomes an intersection wrapper registered under a full schema path.
            // With a base that normalizes to "Pet", index 0 gives "#/components/schemas/PetOneOf"
            // and index 2 gives "#/components/schemas/PetOneOf2". Without a union name the base is
            // "Intersection". A leading "#/components/schemas/" is stripped first so it does not
            // go into the name.
            if (!string.IsNullOrEmpty(unionName) && unionName.StartsWith("#/components/schemas/"))
            {
                baseName = unionName.Substring("#/components/schemas/".Length);
            }

            var wrapperName = !string.IsNullOrEmpty(baseName) ? NameHelper.Normalize(baseName) : "Intersection";
            var wrapperSchemaName = index > 0 ? $"{wrapperName}OneOf{index}" : $"{wrapperName}OneOf";

            var wrapperRef = $"#/components/schemas/{wrapperSchemaName}";
            ProcessIntersectionWrapper(wrapperRef, member);
            return wrapperRef;
        }

        // Default to object
        return "object";
    }

    /// <summary>
    /// Matches only these five JSON Schema type names, case-sensitively. "object" and "array" are
    /// not included, so they are normalized for display and take the object and array branches.
    /// </summary>
    private bool IsPrimitiveOrKnownType(string type)
    {
        return type == "string" ||
               type == "number" ||
               type == "integer" ||
               type == "boolean" ||
               type == "null";
    }

    /// <summary>
    /// Merges all oneOf or anyOf members into one Interface definition. A referenced member becomes
    /// a pseudo-property keyed "ref_{Id}", inline properties merge by name, and a member that has
    /// only a type becomes a "value_{type}" entry. Example: oneOf [{$ref: Cat}, {type: string}]
    /// gives sections "ref_Cat" and "value_string". Only inline properties that a member lists as
    /// required are marked required.
    /// </summary>
    private void ProcessCompositionType(string typeName, OpenApiSchema schema, IList<OpenApiSchema> members,
        string compositionKind)
    {
        if (members == null || members.Count == 0)
        {
            return;
        }

        var properties = new Dictionary<string, Section>();
        var required = new List<string>();
        var isNullable = schema.Nullable;

        foreach (var member in members)
        {
            if (member.Reference != null)
            {
                var refId = member.Reference.Id;
                // The path is built even for an empty Id, but an entry is added only for a
                // non-empty one. A second reference to the same Id replaces the first entry.
                var refPath = $"#/components/schemas/{refId}";
                if (!string.IsNullOrEmpty(refId))
                {
                    properties[$"ref_{refId}"] = new Section
                    {
                        Name = refPath,
                        IsRequired = false,
                        IsNullable = member.Nullable,
                        Description = $"Reference to {refId} from {compositionKind} composition"
                    };
                }
            }
            else
            {
                if (member.Properties?.Count > 0)
                {
                    foreach (var prop in member.Properties)
                    {
                        // Each property type is resolved through ProcessTypeReference, which may
                        // register inline types even when the section is then dropped as a
                        // duplicate.
                        var section = new Section
                        {
                            Name = ProcessTypeReference(prop.Value),
                            IsRequired = member.Required?.Contains(prop.Key) ?? false,
                            IsNullable = prop.Value.Nullable,
                            Description = prop.Value.Description,
                            Format = prop.Value.Format,
                            DefaultValue = prop.Value.Default?.ToString()
                        };

                        // For a property name found in several members, the first Section is kept.
                        // The key still joins Keys if any member requires it, so Keys can list a
                        // property whose kept Section has IsRequired false.
                        if (!properties.ContainsKey(prop.Key))
                        {
                            properties[prop.Key] = section;
                        }

                        if (section.IsRequired && !required.Contains(prop.Key))
                        {
                            required.Add(prop.Key);
                        }
                    }

                    // A member with properties adds only its properties; its type, if it has one,
                    // is not also added as a value entry.
                    continue;
                }

                if (!string.IsNullOrEmpty(member.Type))
                {
                    var primitiveType = member.Type;
                    // Primitive members are keyed by type, so two string members leave one
                    // "value_string" section. A member with no properties, type or reference adds
                    // nothing.
                    properties[$"value_{primitiveType}"] = new Section
                    {
                        Name = primitiveType,
                        IsRequired = false,
                        IsNullable = member.Nullable,
                        Description = $"Primitive {primitiveType} from {compositionKind} composition"
                    };
                }
            }
        }

        // Default, additionalProperties and the property-count bounds come from the composed
        // schema itself, not from its members. additionalProperties is resolved through
        // ProcessTypeReference and may register an inline type.
        var document = new Document
        {
            Sections = properties,
            Keys = required,
            IsNullable = isNullable,
            DefaultValue = schema.Default?.ToString(),
            AdditionalPropertiesAllowed = schema.AdditionalPropertiesAllowed,
            AdditionalPropertiesType = GetAdditionalPropertiesTypeName(schema.AdditionalProperties),
            MinProperties = schema.MinProperties,
            MaxProperties = schema.MaxProperties
        };

        var def = new PathEntry
        {
            Name = NameHelper.Normalize(typeName),
            FullReference = typeName,
            Info = SchemaKind.Interface,
            ObjectInfo = document
        };

        typeGraph.Register(typeName, def, schema);
    }

    /// <summary>
    /// Resolves a property or value schema to a type-name string and registers any inline array,
    /// object or union it meets. Format is not part of the result; callers store it on the Section.
    /// </summary>
    private string ProcessTypeReference(OpenApiSchema schema)
    {
        // Check if it's a reference to another schema
        if (schema.Reference != null)
        {
            // Only Id is used here, so the result is "#/components/schemas/{Id}" whatever
            // ReferenceV3 holds.
            return $"#/components/schemas/{schema.Reference.Id}";
        }

        if (!string.IsNullOrEmpty(schema.Type))
        {
            // Inline arrays get their own type definition
            if (schema.Type == "array" && schema.Items != null)
            {
                // The raw "UnionProperty" context goes straight into the array name. An array of
                // integers becomes "UnionPropertyIntegerArray", and an array of Pet references
                // becomes "UnionPropertyPetArray".
                var arrayTypeName = GenerateArrayTypeName(schema, "UnionProperty");
                ProcessArrayType(arrayTypeName, schema);
                return arrayTypeName;
            }

            // Inline objects get their own type definition
            if (schema.Type == "object")
            {
                // MakeContextName turns "UnionProperty" into "Property", so an object with
                // properties street and city becomes "PropertyStreetCity". Any other type name,
                // such as "integer", is returned as it stands.
                var objectTypeName = GenerateMeaningfulTypeName(schema, "UnionProperty");
                ProcessObjectType(objectTypeName, schema);
                return objectTypeName;
            }

            return schema.Type;
        }

        // Check if it's an inline object without a type
        if (schema.Properties?.Count > 0)
        {
            // "PropertyObject" matches none of MakeContextName's suffixes and is kept whole, so an
            // untyped object with properties street and city becomes "PropertyObjectStreetCity".
            var inlineTypeName = GenerateMeaningfulTypeName(schema, "PropertyObject");
            ProcessObjectType(inlineTypeName, schema);
            return inlineTypeName;
        }

        // Check for inline oneOf/anyOf/allOf unions
        if (schema.OneOf?.Count > 0 || schema.AnyOf?.Count > 0 || schema.AllOf?.Count > 0)
        {
            // Handle single allOf with $ref case specially
            if (schema.AllOf?.Count == 1 && schema.AllOf[0].Reference != null)
            {
                // An allOf with one reference collapses to that reference and registers nothing;
                // ReferenceV3 is preferred over a path built from Id.
                var allOfRef = schema.AllOf[0].Reference;
                return allOfRef.ReferenceV3 ?? $"#/components/schemas/{allOfRef.Id}";
            }

            // Takes the first non-null list among OneOf, AnyOf and AllOf, and sets the union kind
            // in the same order. Each member is resolved recursively before the union is
            // registered. The GUID-based "InlineUnion_" name is used unnormalized for both Name
            // and FullReference.
            var unionMembers = schema.OneOf ?? schema.AnyOf ?? schema.AllOf;
            var inlineUnionName = $"InlineUnion_{Guid.NewGuid():N}";

            // Process union members
            var unionTypes = new List<string>();
            foreach (var member in unionMembers)
            {
                unionTypes.Add(ProcessTypeReference(member));
            }

            // Create union type definition
            var unionKind = schema.OneOf != null ? CompositionKind.OneOf : (schema.AnyOf != null ? CompositionKind.AnyOf : CompositionKind.AllOf);
            // Unlike ProcessUnionType, this applies no null filtering, display normalization or
            // discriminator. Rows and Columns both hold the raw resolved names.
            var layout = new TableLayout
            {
                Columns = unionTypes,
                Rows = unionTypes.Select(t => new NamedTypeInfo { Description = t, Name = t, Type = null }).ToList(),
                MemberTypes = new List<PathEntry>(),
                CompositionKind = unionKind,
                IsNullable = schema.Nullable
            };

            var unionDef = new PathEntry
            {
                Name = inlineUnionName,
                FullReference = inlineUnionName,
                Info = SchemaKind.Union,
                UnionInfo = layout
            };

            typeGraph.Register(inlineUnionName, unionDef, schema);
            return inlineUnionName;
        }

        // Default to object
        return "object";
    }

    /// <summary>
    /// A null schema yields null. Any other schema is resolved like a property type, so an inline
    /// value type is registered here too.
    /// </summary>
    private string? GetAdditionalPropertiesTypeName(OpenApiSchema? additionalProps)
    {
        if (additionalProps == null)
        {
            return null;
        }

        return ProcessTypeReference(additionalProps);
    }

    /// <summary>
    /// Generates a type name for inline array schemas from the context and element type
    /// </summary>
    private string GenerateArrayTypeName(OpenApiSchema schema, string? context = null)
    {
        // Builds "{context}{element}Array". The element is the item type with its first letter
        // upper-cased, else the referenced Id, else "Any". Example: context "ArrayOption" with
        // items of type "array" gives "ArrayOptionArrayArray". A null or empty context becomes
        // "Inline".
        if (string.IsNullOrEmpty(context))
        {
            context = "Inline";
        }

        var elementType = "Any";
        if (schema.Items != null)
        {
            if (!string.IsNullOrEmpty(schema.Items.Type))
            {
                elementType = char.ToUpper(schema.Items.Type[0]) + schema.Items.Type.Substring(1);
            }
            else if (schema.Items.Reference != null && !string.IsNullOrEmpty(schema.Items.Reference.Id))
            {
                elementType = schema.Items.Reference.Id;
            }
        }

        return $"{context}{elementType}Array";
    }

    /// <summary>
    /// Generates a meaningful type name for inline schemas based on their structure and context
    /// </summary>
    private string GenerateMeaningfulTypeName(OpenApiSchema schema, string? context = null)
    {
        // Tries a fixed order of suffixes, each with the MakeContextName(context) prefix. gt or
        // gte together with lt or lte gives "DateRange". Only comparison keys give "Comparison". A
        // name containing filter, query or search gives "Filter", and a pagination key gives
        // "Pagination". Example: context "UnionProperty" with gte and lte gives
        // "PropertyDateRange".
        if (string.IsNullOrEmpty(context))
        {
            context = "InlineObject";
        }

        // For objects, use meaningful naming based on properties and context
        if (schema.Properties?.Count > 0)
        {
            var properties = schema.Properties.Keys.ToList();

            // Special detection for common patterns
            if (properties.Any(p => p is "gt" or "gte"))
            {
                // Range object
                if (properties.Any(p => p is "lt" or "lte"))
                {
                    return MakeContextName(context) + "DateRange";
                }
            }

            // A set such as {gt} alone or {eq, ne} becomes "Comparison"; gt with lt was already
            // taken as a range.
            if (properties.All(p => p is "gt" or "gte" or "lt" or "lte" or "eq" or "ne"))
            {
                return MakeContextName(context) + "Comparison";
            }

            if (properties.Any(p => p.Contains("filter") || p.Contains("query") || p.Contains("search")))
            {
                return MakeContextName(context) + "Filter";
            }

            if (properties.Any(p => p is "limit" or "offset" or "page" or "cursor"))
            {
                return MakeContextName(context) + "Pagination";
            }

            // Use first 2 meaningful properties for small objects
            if (properties.Count <= 3)
            {
                // With at most three properties, the first two whose lower-cased name is not id,
                // name, value or type are passed through ToCamelCase and joined. Example: id,
                // user_name and email give "UserNameEmail". If every name is excluded, as with id
                // and name, the code falls to the final rule and gives "IdName".
                var newtonKey = properties
                    .Where(p => !new[] {"id", "name", "value", "type"}.Contains(p.ToLower()))
                    .Take(2)
                    .Select(p => ToCamelCase(p));

                if (newtonKey.Any())
                {
                    return MakeContextName(context) + string.Join("", newtonKey);
                }
            }

            // Fallback for generic objects
            if (properties.Count > 5)
            {
                // Large objects are likely configurations or data structures
                if (properties.Any(p => p.Contains("config") || p.Contains("option") || p.Contains("setting")))
                {
                    // These substring tests are case-sensitive, so "configId" matches but
                    // "ConfigId" does not. With more than five properties, an id plus created or
                    // updated gives "Data", and any other object gives "Properties".
                    return MakeContextName(context) + "Config";
                }

                if (properties.Contains("id"))
                {
                    if (properties.Contains("created") || properties.Contains("updated"))
                    {
                        return MakeContextName(context) + "Data";
                    }
                }

                return MakeContextName(context) + "Properties";
            }

            // For smaller objects, use property-based naming
            var propNames = properties.Take(2).Select(p => ToCamelCase(p));
            // Reached by objects with four or five properties and by small objects whose names
            // were all excluded. It uses the first two names in the dictionary's order, so a, b, c
            // and d give "AB".
            return MakeContextName(context) + string.Join("", propNames);
        }

        // An object without properties whose extra keys have a schema is named as a dictionary.
        if (schema.AdditionalProperties != null)
        {
            // Example: context "UnionProperty" with an additionalProperties schema and no
            // properties gives "PropertyDictionary"; with neither, it gives "PropertyObject".
            return MakeContextName(context) + "Dictionary";
        }

        // Final fallback: context + Object
        return MakeContextName(context) + "Object";
    }

    /// <summary>
    /// Reduces a context to a name prefix. A context starting with "UnionMember" gives an empty
    /// prefix, and one starting with "UnionProperty" gives "Property". Otherwise the lazy regex
    /// keeps the shortest start followed by Parameter, Response, Request, Union or Member, dropping
    /// everything after. So "GetUserResponse2" gives "GetUser" and "UserUnionResponse" gives
    /// "User". A context with none of these, such as "Pet", is returned whole.
    /// </summary>
    private string MakeContextName(string context)
    {
        if (string.IsNullOrEmpty(context))
        {
            return "";
        }

        // Remove common prefixes/suffixes for cleaner names
        if (context.StartsWith("UnionMember"))
        {
            return ""; // Skip generic union member contexts
        }

        if (context.StartsWith("UnionProperty"))
        {
            return "Property";
        }

        // Clean operation context names
        var operationMatch = Regex.Match(context, @"^(\w+?)(?:Parameter|Response|Request|Union|Member)\d*");
        if (operationMatch.Success)
        {
            return operationMatch.Groups[1].Value;
        }

        return context;
    }

    /// <summary>
    /// Tries two stages to get a short base name. First, a lazy match of the start before a long
    /// list of suffixes is kept if it is longer than two characters, so "PetOption" gives "Pet".
    /// Failing that, an optional Get, Post, Put, Delete or Patch prefix is skipped and the rest of
    /// the word is taken. A final "s" is dropped from words longer than four, so "GetOrders" gives
    /// "Order" while "GetPets" gives "Pets".
    /// </summary>
    private string ExtractMeaningfulNameFromContext(string context)
    {
        if (string.IsNullOrEmpty(context))
        {
            return "";
        }

        // Extract method/operation names
        var operationMatch = Regex.Match(context,
            @"^(\w+?)(?:Parameter|Response|Request|Body|Query|Path|Header|Option|Union|Member|Type|Model|Data|Info|Config|Settings?|Params?)\d*");
        if (operationMatch.Success && operationMatch.Groups[1].Value.Length > 2)
        {
            return operationMatch.Groups[1].Value;
        }

        // Extract from camelCase/PascalCase - look for first meaningful word
        var camelMatch = Regex.Match(context, @"(?:Get|Post|Put|Delete|Patch)?(\w{3,})");
        if (camelMatch.Success && camelMatch.Groups[1].Success)
        {
            var operation = camelMatch.Groups[1].Value;
            // Remove trailing 's' if it looks like a resource name
            if (operation.EndsWith("s") && operation.Length > 4)
            {
                return operation.Substring(0, operation.Length - 1);
            }

            return operation;
        }

        // Remove common suffixes to get core name
        var cleaned = Regex.Replace(context, @"\d+$", ""); // Remove trailing numbers

        return cleaned.Length > 2 ? cleaned : context;
    }

    /// <summary>
    /// The result starts with an upper-case letter. "user_name" and "user-NAME" both give
    /// "UserName", because each part is lower-cased after its first letter. Without separators only
    /// the first letter changes, so "userId" gives "UserId". Input made only of separators gives an
    /// empty string.
    /// </summary>
    private string ToCamelCase(string input)
    {
        if (string.IsNullOrEmpty(input))
        {
            return input;
        }

        // Handle snake_case, kebab-case, and regular strings
        if (input.Contains("_") || input.Contains("-"))
        {
            var parts = input.Split(['_', '-'], StringSplitOptions.RemoveEmptyEntries);
            return string.Join("", parts.Select(p => char.ToUpper(p[0]) + (p.Length > 1 ? p.Substring(1).ToLower() : "")));
        }

        return char.ToUpper(input[0]) + (input.Length > 1 ? input.Substring(1) : "");
    }

    /// <summary>
    /// Throws ArgumentException when Items is missing; the callers in this class check Items first.
    /// The item type is resolved with no union name, so inline object items are named from the
    /// "Option" context: properties street and city give "OptionStreetCity". Nested arrays are
    /// named from "ArrayOption".
    /// </summary>
    private void ProcessArrayType(string arrayTypeName, OpenApiSchema schema)
    {
        if (schema.Items == null)
        {
            throw new ArgumentException($"Array schema '{arrayTypeName}' must have items defined");
        }

        var itemType = GetUnionMemberTypeName(schema.Items);

        var rule = new ValidationRule
        {
            ItemTypeName = itemType,
            IsNullable = schema.Nullable,
            MinItems = schema.MinItems,
            MaxItems = schema.MaxItems,
            UniqueItems = schema.UniqueItems,
            DefaultValue = ProcessExtensions(schema.Default)
        };

        var def = new PathEntry
        {
            Name = NameHelper.Normalize(arrayTypeName),
            FullReference = arrayTypeName,
            Info = SchemaKind.Array,
            ArrayInfo = rule
        };

        typeGraph.Register(arrayTypeName, def, schema);
    }

    private object? ProcessExtensions(IOpenApiAny? ext)
    {
        // A null default stays null; any other value is rendered with its ToString.
        if (ext == null) return null;

        return ext.ToString();
    }

    private void ProcessObjectType(string typeName, OpenApiSchema schema)
    {
        // If the type mapper classes the schema as a Dictionary, it is registered as a dictionary
        // instead. Otherwise each property is resolved through ProcessTypeReference, which
        // registers inline property types before this object. Keys is a copy of the schema's
        // Required list, or empty when there is none.
        if (nameGenerator.DetermineKind(schema) == SchemaKind.Dictionary)
        {
            ProcessDictionaryType(typeName, schema);
            return;
        }

        var document = new Document
        {
            Sections = new Dictionary<string, Section>(),
            Keys = schema.Required?.ToList() ?? new List<string>(),
            IsNullable = schema.Nullable,
            AdditionalPropertiesAllowed = schema.AdditionalPropertiesAllowed,
            AdditionalPropertiesType = GetAdditionalPropertiesTypeName(schema.AdditionalProperties),
            MinProperties = schema.MinProperties,
            MaxProperties = schema.MaxProperties
        };

        if (schema.Properties != null)
        {
            foreach (var prop in schema.Properties)
            {
                document.Sections[prop.Key] = new Section
                {
                    Name = ProcessTypeReference(prop.Value),
                    IsRequired = schema.Required?.Contains(prop.Key) ?? false,
                    IsNullable = prop.Value.Nullable,
                    Description = prop.Value.Description,
                    Format = prop.Value.Format,
                    DefaultValue = prop.Value.Default?.ToString()
                };
            }
        }

        var def = new PathEntry
        {
            Name = NameHelper.Normalize(typeName),
            FullReference = typeName,
            Info = SchemaKind.Interface,
            ObjectInfo = document
        };

        typeGraph.Register(typeName, def, schema);
    }

    private void ProcessDictionaryType(string typeName, OpenApiSchema schema)
    {
        // The value type from GetAdditionalPropertiesValueType is stored in Description and the
        // schema's description in Location. Name is the raw typeName, not normalized.
        var valueType = new ParameterDefinition
        {
            KeyTypeName = "string",
            Description = GetAdditionalPropertiesValueType(schema),
            IsNullable = schema.Nullable,
            Location = schema.Description
        };

        var def = new PathEntry
        {
            Name = typeName,
            FullReference = typeName,
            Info = SchemaKind.Dictionary,
            DictionaryInfo = valueType
        };

        typeGraph.Register(typeName, def, schema);
    }

    private string GetAdditionalPropertiesValueType(OpenApiSchema schema)
    {
        // Precedence is the additionalProperties type name first, so an array value yields just
        // "array". Next comes its reference, with ReferenceV3 preferred. Otherwise, or when
        // additionalProperties is missing, the result is "object". Unlike ProcessTypeReference,
        // nothing is registered here.
        if (schema.AdditionalProperties != null)
        {
            var additionalProps = schema.AdditionalProperties;

            // Primitive type
            if (!string.IsNullOrEmpty(additionalProps.Type))
            {
                return additionalProps.Type;
            }

            // Reference to another schema
            if (additionalProps.Reference != null)
            {
                return additionalProps.Reference.ReferenceV3 ??
                       $"#/components/schemas/{additionalProps.Reference.Id}";
            }
        }

        return "object";
    }

    private void ProcessIntersectionWrapper(string typeName, OpenApiSchema schema)
    {
        // Handle intersections that combine references and inline properties
        var properties = new Dictionary<string, Section>();
        // Referenced parts go into Aliases as schema paths. Inline properties merge with the first
        // occurrence kept, and a property joins Keys only if the part that first defines it
        // requires it. Parts with neither a reference nor properties, such as a lone type or a
        // nested composition, are ignored.
        var required = new List<string>();
        var allOfTypes = new List<string>();

        // Process allOf schemas - collect type references and properties
        foreach (var allOfSchema in schema.AllOf)
        {
            if (allOfSchema.Reference != null)
            {
                var refPath = $"#/components/schemas/{allOfSchema.Reference.Id}";
                allOfTypes.Add(refPath);
            }
            else if (allOfSchema.Properties?.Count > 0)
            {
                foreach (var prop in allOfSchema.Properties)
                {
                    if (!properties.ContainsKey(prop.Key))
                    {
                        properties[prop.Key] = new Section
                        {
                            Name = ProcessTypeReference(prop.Value),
                            IsRequired = allOfSchema.Required?.Contains(prop.Key) ?? false,
                            IsNullable = prop.Value.Nullable,
                            Description = prop.Value.Description,
                            Format = prop.Value.Format,
                            DefaultValue = prop.Value.Default?.ToString()
                        };

                        if (allOfSchema.Required?.Contains(prop.Key) == true)
                        {
                            required.Add(prop.Key);
                        }
                    }
                }
            }
        }

        var document = new Document
        {
            Sections = properties,
            Keys = required,
            Aliases = allOfTypes,
            IsNullable = schema.Nullable
        };

        var def = new PathEntry
        {
            Name = NameHelper.Normalize(typeName),
            FullReference = typeName,
            Info = SchemaKind.Interface,
            ObjectInfo = document
        };

        typeGraph.Register(typeName, def, schema);
    }

    private DiscriminatorDefinition? ConvertDiscriminator(OpenApiSchema schema)
    {
        if (schema.Discriminator == null)
        {
            return null;
        }

        // The mapping is copied entry by entry into a new dictionary, so the definition does not
        // share the OpenAPI model's collection; a null mapping gives an empty one.
        var disc = new DiscriminatorDefinition
        {
            PropertyName = schema.Discriminator.PropertyName,
            Mapping = new Dictionary<string, string>()
        };

        if (schema.Discriminator.Mapping != null)
        {
            foreach (var mapping in schema.Discriminator.Mapping)
            {
                disc.Mapping[mapping.Key] = mapping.Value;
            }
        }

        return disc;
    }
}
