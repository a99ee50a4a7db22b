using System;
using System.Collections.Generic;
using System.Linq;
using App.Documents;
using Codegen.Core;
using Microsoft.OpenApi.Models;

namespace Codegen.Angular
{
    /// <summary>
    /// Base class for interface generators providing common utility methods
    /// </summary>
    internal abstract class SchemaGeneratorBase : IEnumValueReader
    {
        protected readonly ISchemaRegistry TypeRegistry;
        protected readonly ISchemaTypeMapper TypeKindResolver;
        protected readonly IReferenceNamer SchemaHelper;

        public abstract int Priority { get; }

        public abstract bool CanHandle(string schemaRef, OpenApiSchema schema);

        public abstract void GenerateType(string schemaRef, OpenApiSchema schema);

        protected SchemaGeneratorBase(
            ISchemaRegistry typeRegistry,
            ISchemaTypeMapper typeKindDetermination,
            IReferenceNamer schemaUtility)
        {
            TypeRegistry = typeRegistry ?? throw new ArgumentNullException(nameof(typeRegistry));
            TypeKindResolver = typeKindDetermination ?? throw new ArgumentNullException(nameof(typeKindDetermination));
            SchemaHelper = schemaUtility ?? throw new ArgumentNullException(nameof(schemaUtility));
        }

        /// <summary>
        /// Generates TypeScript interface name from schema reference or title
        /// </summary>
        /// <param name="schemaRef">Schema reference path (e.g., "#/components/schemas/user")</param>
        /// <param name="schema">OpenAPI schema containing title and other metadata</param>
        /// <returns>Sanitized TypeScript interface name safe for code generation</returns>
        protected string ResolveSchemaReference(string schemaRef, OpenApiSchema schema)
        {
            // Handle webhooks with PathItem - these are generated inside webhook interfaces
            if (schemaRef.StartsWith("#/components/schemas/webhooks_"))
            {
                return NameHelper.SanitizeTypeName(schemaRef);
            }

            // Handle any #/components/schemas/ references - use the reference name directly
            if (schemaRef.StartsWith("#/components/schemas/"))
            {
                return NameHelper.SanitizeTypeName(schemaRef);
            }

            // For inline schemas with Title property (extracted properties, array items, etc.)
            if (!string.IsNullOrEmpty(schema.Title))
            {
                // A title turns an inline schema into a pseudo component reference, so two inline
                // schemas with the same title map to the same name.
                return NameHelper.SanitizeTypeName("#/components/schemas/" + schema.Title);
            }

            // For anonymous inline schemas, generate a name from the reference path
            return NameHelper.SanitizeTypeName(schemaRef);
        }

        /// <summary>
        /// Extracts properties from OpenAPI schema and converts them to property details
        /// </summary>
        /// <param name="schema">OpenAPI schema containing properties</param>
        /// <param name="parentTypeName">Name of the parent type for generating nested type names</param>
        /// <param name="expandableFields">Set of field names that support reference expansion</param>
        /// <returns>Dictionary mapping property names to their TypeScript type information</returns>
        protected Dictionary<string, Section> BuildProperties(
            OpenApiSchema schema,
            string parentTypeName = null,
            HashSet<string> expandableFields = null)
        {
            var propertyDetails = new Dictionary<string, Section>();

            if (schema.Properties == null)
                return propertyDetails;

            foreach (var property in schema.Properties)
            {
                var propertyName = property.Key;
                var propertySchema = property.Value;

                if (string.IsNullOrWhiteSpace(propertyName) || propertySchema == null)
                    continue;

                // Determine if property is required based on 'required' array
                var isRequired = schema.Required?.Contains(propertyName) ?? false;

                // Check if this property supports expansion based on x-expandableFields extension
                var supportsExpansion = expandableFields?.Contains(propertyName) ?? false;

                var propertyDetail = new Section
                {
                    IsRequired = isRequired,
                    IsNullable = propertySchema.Nullable,
                    IsExpandable = supportsExpansion, // Set expansion support flag
                    DefaultValue = ConvertDefaultValue(propertySchema.Default),
                    Description = propertySchema.Description,
                    Format = propertySchema.Format
                };

                // Enhanced array handling - distinguish inline arrays from array references
                if (propertySchema.Type == "array" && propertySchema.Reference == null)
                {
                    // This is an INLINE array - flag it as array and clear the type name to prevent double brackets
                    propertyDetail.IsArray = true;
                    // The name stays null so the template emits ItemTypeName plus "[]" once; keeping a
                    // name here would produce a double bracket such as "Foo[][]".
                    propertyDetail.Name = null;
                    
                    // Extract element type from Items
                    if (propertySchema.Items != null)
                    {
                        var elementType = GetPropertyTypeName(propertySchema.Items, propertyName + "Item", parentTypeName);
                        
                        // Handle nested arrays
                        if (elementType == "array" && propertySchema.Items.Type == "array")
                        {
                            // Generate nested array type name
                            var nestedArrayTypeName = parentTypeName + "_" + propertyName + "_NestedArray";
                            var nestedTypeDetails = CreateArrayTypeSpec(nestedArrayTypeName, propertySchema.Items);
                            // Find throws KeyNotFoundException for a missing name; that exception
                            // is the only signal for first registration, so a name is registered
                            // at most once.
                            try { TypeRegistry.Find(nestedArrayTypeName); }
                            catch (KeyNotFoundException) { TypeRegistry.Register(nestedArrayTypeName, nestedTypeDetails, propertySchema.Items); }
                            propertyDetail.ItemTypeName = nestedArrayTypeName; // Will become nestedArrayTypeName[]
                        }
                        else
                        {
                            // Set element type (array flag will add [] suffix in template)
                            if (string.IsNullOrEmpty(elementType))
                            {
                                propertyDetail.ItemTypeName = "object"; // Safe fallback
                            }
                            else
                            {
                                propertyDetail.ItemTypeName = elementType;
                            }
                        }
                    }
                    else
                    {
                        propertyDetail.ItemTypeName = "object"; // Array without items schema
                    }
                    
                    // Final validation for inline arrays
                    if (string.IsNullOrEmpty(propertyDetail.ItemTypeName))
                    {
                        // This guarantees an inline array always has an element type, whichever
                        // branch ran above.
                        propertyDetail.ItemTypeName = "object";
                    }
                }
                else
                {
                    // For array references and non-array properties, use existing logic
                    var propertyTypeName = GetPropertyTypeName(propertySchema, propertyName, parentTypeName);
                    
                    if (propertySchema.Reference == null)
                    {
                        // Check for multi-reference expansion pattern: ObjectSchema + ArraySchema
                        if (propertySchema.AllOf?.Count == 2)
                        {
                            OpenApiSchema objectSchema = null;
                            OpenApiSchema arraySchema = null;
                            
                            foreach (var allOfSchema in propertySchema.AllOf)
                            {
                                if (allOfSchema.Reference != null)
                                {
                                    objectSchema = allOfSchema;
                                }
                                else if (allOfSchema.Type == "object" && 
                                         allOfSchema.Properties?.ContainsKey("items") == true)
                                {
                                    var requiredItemsSchema = allOfSchema.Properties["items"];
                                    if (requiredItemsSchema.Type == "array" && 
                                        requiredItemsSchema.Items?.Reference != null)
                                    {
                                        arraySchema = requiredItemsSchema.Items;
                                    }
                                }
                            }
                            
                            // Generate multi-reference details
                            if (objectSchema != null && arraySchema != null)
                            {
                                // GenericTypeId holds the object reference id and GenericArgumentIds holds the array
                                // item id; both are set only if both halves of the pattern were
                                // found.
                                propertyDetail.IsGenericReference = true;
                                propertyDetail.GenericTypeId = objectSchema.Reference.Id;
                                propertyDetail.GenericArgumentIds = new List<string> { arraySchema.Reference.Id };
                            }
                        }
                    }
                    
                    // Standard property type handling
                    propertyDetail.Name = propertyTypeName;
                    
                    // Ensure the type name is never null or empty after assignment
                    if (string.IsNullOrEmpty(propertyDetail.Name))
                    {
                        // A missing name is an error rather than a silent "object", because every
                        // non-inline-array property needs a type name for output.
                        throw new InvalidOperationException($"Property '{propertyName}' in '{parentTypeName}' has null/empty TypeName. Could not determine property type from schema.");
                    }

                    propertyDetail.IsArray = false;
                    // These are reset explicitly because a Section reused after the inline-array
                    // branch must not keep the array flag or element prefix.
                    propertyDetail.ItemTypeName = null;

                    // Handle array references (array types that reference other arrays)
                    if (propertySchema.Reference != null && propertySchema.Type == "array")
                    {
                        // A referenced array keeps its reference name as Name and is flagged as an
                        // array.
                        propertyDetail.IsArray = true;
                    }
                }

                // Check for object additional properties, either:
                // 1. Directly in the property schema
                // 2. Or if it's a dictionary, then in its AdditionalProperties
                if ((propertySchema.Type == "object") &&
                    propertySchema.AdditionalProperties != null && propertySchema.Properties == null && propertySchema.Reference == null)
                {
                    // This is an object with additionalProperties (dictionary)
                    propertyDetail.IsDictionary = true;
                    // A dictionary keeps its value type in Description and a null Name, so the
                    // template builds the map type itself.
                    propertyDetail.Name = null; // Prevent double brackets for dictionaries
                    
                    // Store the dictionary value type for template generation
                    propertyDetail.DictionaryValueTypeName = GetPropertyTypeName(propertySchema.AdditionalProperties, propertyName + "Value", parentTypeName);
                }
                else if (propertyDetail.Name == "dictionary")
                {
                    // This is already recognized as a dictionary type
                    propertyDetail.IsDictionary = true;

                    // If additionalProperties exists, determine the dictionary value type
                    if (propertySchema.AdditionalProperties != null)
                    {
                        propertyDetail.DictionaryValueTypeName = GetPropertyTypeName(propertySchema.AdditionalProperties, propertyName + "Value", parentTypeName);
                    }
                    else if (propertySchema.AllOf?.Count > 0)
                    {
                        // Look in allOf for additionalProperties
                        foreach (var allOfItem in propertySchema.AllOf)
                        {
                            if (allOfItem.AdditionalProperties != null)
                            {
                                propertyDetail.DictionaryValueTypeName = GetPropertyTypeName(allOfItem.AdditionalProperties, propertyName + "Value", parentTypeName);
                                break;
                            }
                        }

                        // Default to object if no specific type found
                        if (string.IsNullOrEmpty(propertyDetail.DictionaryValueTypeName))
                        {
                            propertyDetail.DictionaryValueTypeName = "object";
                        }
                    }
                    else
                    {
                        // Default to object if no specific type found
                        propertyDetail.DictionaryValueTypeName = "object";
                    }
                }
                else
                {
                    propertyDetail.IsDictionary = false;
                    propertyDetail.DictionaryValueTypeName = null;
                }

                // Indexing instead of Add means a repeated key overwrites the earlier entry rather
                // than throwing.
                propertyDetails[propertyName] = propertyDetail;
            }

            return propertyDetails;
        }

        /// <summary>
        /// Generates TypeScript type name for a property based on its schema
        /// </summary>
        /// <param name="propertySchema">The schema of the property</param>
        /// <param name="propertyName">Name of the property (for fallback type naming)</param>
        /// <param name="parentTypeName">Name of the parent type for nested type generation</param>
        /// <returns>Sanitized TypeScript type name for the property</returns>
        protected string GetPropertyTypeName(OpenApiSchema propertySchema, string propertyName = null, string parentTypeName = null)
        {
            // Passing null is a caller error; absent items or values are handled before this
            // method is called.
            if (propertySchema == null)
                throw new ArgumentException("Property schema cannot be null when extracting property type name");

            // Handle direct references first
            if (propertySchema.Reference != null)
            {
                // ReferenceV3 gives the full "#/components/..." form; the namer builds it from
                // Type and Id only when ReferenceV3 is null.
                return propertySchema.Reference.ReferenceV3 ?? SchemaHelper.BuildComponentRef(propertySchema.Reference.Type, propertySchema.Reference.Id);
            }

            // Handle union types (OneOf, AnyOf)
            if (propertySchema.OneOf?.Count > 0 || propertySchema.AnyOf?.Count > 0)
            {
                return GenerateUnionTypeName(propertySchema, propertyName, parentTypeName);
            }

            // Handle allOf compositions
            if (propertySchema.AllOf?.Count > 0)
            {
                // allOf with one reference is plain reuse of that type, not a composition.
                if (propertySchema.AllOf.Count == 1 && propertySchema.AllOf[0].Reference != null)
                {
                    // Single reference in allOf
                    return propertySchema.AllOf[0].Reference.ReferenceV3 ?? SchemaHelper.BuildComponentRef(propertySchema.AllOf[0].Reference.Type, propertySchema.AllOf[0].Reference.Id);
                }
                
                // Check if the schema kind resolves to a union
                if (TypeKindResolver.DetermineKind(propertySchema) == SchemaKind.Union)
                {
                    return GenerateUnionTypeName(propertySchema, propertyName, parentTypeName);
                }

                // Pick the most specific type from the allOf compositions
                string mostSpecificTypeName = null;
                foreach (var allOfSchema in propertySchema.AllOf)
                {
                    // Recursion may register nested inline types for each member even when an
                    // earlier member wins.
                    var allOfTypeName = GetPropertyTypeName(allOfSchema, propertyName, parentTypeName);
                    // Remember the first non-empty type
                    if (!string.IsNullOrEmpty(allOfTypeName) && mostSpecificTypeName == null)
                    {
                        mostSpecificTypeName = allOfTypeName;
                    }
                    // If we find a non-empty, non-generic type, return it
                    if (!string.IsNullOrEmpty(allOfTypeName) && allOfTypeName != "dictionary" && allOfTypeName != "object")
                    {
                        return allOfTypeName;
                    }
                }

                // If we found any valid type, return it
                if (!string.IsNullOrEmpty(mostSpecificTypeName))
                {
                    return mostSpecificTypeName;
                }

                throw new InvalidOperationException($"No type found for allOf property '{propertyName}' in '{parentTypeName}'. AllOf composition did not produce a valid type.");
            }

            // Handle array types
            if (propertySchema.Type == "array")
            {
                // For array schemas, create scoped name
                var parentScope = parentTypeName ?? "inline";
                var itemName = propertyName ?? "array";
                // For example, parent "Order" with property "lines" gives "Order_lines_ArrayType";
                // with no context the name is "inline_array_ArrayType", which every such case
                // shares.
                var arrayTypeName = $"{parentScope}_{itemName}_ArrayType";

                // Register the array type with the schema for array type resolution
                try
                {
                    // An existing registration is reused as is, so the first schema registered
                    // under a scoped name decides its element type.
                    TypeRegistry.Find(arrayTypeName);
                    return arrayTypeName;
                }
                catch (KeyNotFoundException)
                {
                    var typeDetails = CreateArrayTypeSpec(arrayTypeName, propertySchema);
                    TypeRegistry.Register(arrayTypeName, typeDetails, propertySchema);
                    return arrayTypeName;
                }
            }

            // Handle object types
            if (propertySchema.Type == "object" || propertySchema.Properties?.Count > 0)
            {
                if (propertySchema.AdditionalProperties != null)
                {
                    // If this object has no properties but has additionalProperties, 
                    // it's a dictionary regardless of self-reference
                    if (propertySchema.Properties == null || propertySchema.Properties.Count == 0)
                    {
                        return "dictionary";
                    }
                }
                
                // For object properties, create scoped type name and register the inline type
                var inlineTypeName = GenerateInlineObjectName(propertySchema, propertyName);
                // Registration happens here as a side effect; a later call with the same name is
                // skipped inside GenerateInlineObjectType.
                GenerateInlineObjectType(inlineTypeName, propertySchema);

                return inlineTypeName;
            }

            // Handle primitive types
            if (!string.IsNullOrEmpty(propertySchema.Type))
            {
                return SchemaHelper.MapSchemaType(propertySchema.Type, propertySchema.Format);
            }

            // For other schemas without explicit type, default to object
            return "object";
        }

        /// <summary>
        /// Generates union type name for oneOf/anyOf/allOf schemas
        /// </summary>
        /// <param name="schema">The union schema containing oneOf/anyOf/allOf composition</param>
        /// <param name="propertyName">Optional property name for more descriptive type naming</param>
        /// <param name="parentTypeName">Parent type name stored with the registered union type</param>
        /// <returns>Generated scoped union type name</returns>
        private string GenerateUnionTypeName(OpenApiSchema schema, string propertyName = null, string parentTypeName = null)
        {
            CompositionKind unionKind;
            System.Collections.Generic.IList<OpenApiSchema> schemas;

            if (schema.OneOf?.Count > 0)
            {
                unionKind = CompositionKind.OneOf;
                schemas = schema.OneOf;
            }
            else if (schema.AnyOf?.Count > 0)
            {
                unionKind = CompositionKind.AnyOf;
                schemas = schema.AnyOf;
            }
            else if (schema.AllOf?.Count > 0)
            {
                unionKind = CompositionKind.AllOf;
                schemas = schema.AllOf;
            }
            else
            {
                // Callers reach this only when a composition exists, so this throws only if the
                // method is called directly on a plain schema.
                throw new NotSupportedException("Union schema must have OneOf, AnyOf, or AllOf composition");
            }
            
            // Check for expansion pattern for AnyOf and OneOf
            if (unionKind == CompositionKind.AnyOf || unionKind == CompositionKind.OneOf)
            {
                // Single-schema unions resolve to the member type
                if (schemas.Count == 1)
                {
                    // A one-member oneOf or anyOf needs no union type; the member's own name is
                    // returned.
                    return GenerateMemberName(schemas[0]);
                }
                
                // Check for the expandable-field pattern: a reference plus an empty object
                if ((unionKind == CompositionKind.AnyOf || unionKind == CompositionKind.OneOf) && schemas.Count == 2)
                {
                    OpenApiSchema objectSchema = null;
                    bool hasEmptyObject = false;
                    
                    // A referenced object plus a bare empty object (no properties, no
                    // additionalProperties) marks an expandable field, which resolves to the
                    // referenced type alone.
                    foreach (var member in schemas)
                    {
                        if (member.Reference != null)
                        {
                            objectSchema = member;
                        }
                        else if (member.Type == "object" && 
                                 (member.Properties == null || member.Properties.Count == 0) &&
                                 member.AdditionalProperties == null)
                        {
                            hasEmptyObject = true;
                        }
                    }
                    
                    if (objectSchema != null && hasEmptyObject)
                    {
                        // The expandable field resolves to the referenced object type
                        return objectSchema.Reference.ReferenceV3 ?? SchemaHelper.BuildComponentRef(objectSchema.Reference.Type, objectSchema.Reference.Id);
                    }
                }
            }

            // Try to generate a meaningful interface name from schema properties and context
            var candidateName = GenerateUnionInterfaceName(schema, propertyName, parentTypeName);

            // Check if this union interface already exists to reuse it
            try
            {
                var registered = TypeRegistry.Find(candidateName);
                // Reuse needs the same members as well: a property union named like one of other
                // members, from another parent, is named after its parent too.
                if (!string.IsNullOrEmpty(propertyName) && !string.IsNullOrEmpty(parentTypeName) && registered.UnionInfo?.Columns?.SequenceEqual(schemas.Select(GenerateMemberName).Where(name => !string.IsNullOrEmpty(name))) == false)
                {
                    return GenerateUnionTypeName(schema, parentTypeName + SchemaHelper.ToPascalCase(propertyName), parentTypeName);
                }
                return candidateName; // Reuse existing union interface for structural equivalence
            }
            catch (KeyNotFoundException)
            {
                // This is a new union type, create it
                // Collect all schemas from the union for reference generation
                var unionSchemaNames = new List<string>();
                
                foreach (var unionSchema in schemas)
                {
                    var schemaName = GenerateMemberName(unionSchema);
                    
                    // Members whose name is empty are dropped from the union's member list.
                    if (!string.IsNullOrEmpty(schemaName))
                    {
                        unionSchemaNames.Add(schemaName);
                    }
                }
                
                // Create union type details
                var unionTypeDetails = new TableLayout
                {
                    Columns = unionSchemaNames,
                    MemberTypes = new List<PathEntry>(),
                    CompositionKind = unionKind,
                    IsNullable = schema.Nullable,
                    Description = schema.Description,
                    DefaultValue = ConvertDefaultValue(schema.Default)
                };

                var unionRegistration = new PathEntry
                {
                    Name = NameHelper.SanitizeTypeName(candidateName),
                    FullReference = candidateName,
                    Info = SchemaKind.Union,
                    UnionInfo = unionTypeDetails,
                    ParentTypeName = parentTypeName,
                };
                
                // Registration is keyed by the raw candidate name, while Name holds the sanitized
                // form used in output.
                TypeRegistry.Register(candidateName, unionRegistration, schema);
                return candidateName;
            }
        }

        /// <summary>
        /// Generates union interface name from union members or context
        /// </summary>
        /// <param name="schema">The union schema</param>
        /// <param name="propertyName">Optional property name for context</param>
        /// <param name="parentTypeName">Parent type name of the union</param>
        /// <returns>Generated union interface name</returns>
        private string GenerateUnionInterfaceName(OpenApiSchema schema, string propertyName = null, string parentTypeName = null)
        {
            var memberNames = new List<string>();
            System.Collections.Generic.IList<OpenApiSchema> members = null;
            string unionKind = "";
            if (schema.OneOf?.Count > 0)
            {
                members = schema.OneOf;
                unionKind = "OneOf";
            }
            else if (schema.AnyOf?.Count > 0)
            {
                members = schema.AnyOf;
                unionKind = "AnyOf";
            }
            else if (schema.AllOf?.Count > 0)
            {
                members = schema.AllOf;
                unionKind = "AllOf";
            }

            if (members != null)
            {
                foreach (var member in members)
                {
                    var typeName = GenerateMemberName(member);
                    if (!string.IsNullOrEmpty(typeName))
                    {
                        var memberIdentifier = SchemaHelper.ToIdentifier(typeName);
                        memberNames.Add(memberIdentifier);
                    }
                }
            }
                                              
            // Try to use meaningful names from the property name
            if (!string.IsNullOrEmpty(propertyName))
            {
                // The property name takes precedence over members; for example, property "source"
                // with oneOf gives ToIdentifier("source") + "OneOf".
                return SchemaHelper.ToIdentifier(propertyName) + unionKind;
            }
            
            // Otherwise the name comes from the member names
            if (memberNames != null && memberNames.Count > 0)
            {
                // For two members, join them with Or
                if (memberNames.Count == 2)
                {
                    // Two members join as "AOrB"; three or more use the kind plus the first
                    // member, for example "AnyOf" + first.
                    return memberNames[0] + "Or" + memberNames[1];
                }
                else if (memberNames.Count > 2)
                {
                    return unionKind + memberNames[0]; // Use first type as base
                }
            }
            
            // With no property name and no usable members this yields "OneOfType", "AnyOfType",
            // "AllOfType" or plain "Type".
            return  unionKind + "Type"; // Fallback
        }

        /// <summary>
        /// Generates a member name for union member type names for union discovery
        /// </summary>
        /// <param name="schema">The schema to generate a member name for</param>
        /// <returns>Generated member name</returns>
        private string GenerateMemberName(OpenApiSchema schema)
        {
            
            // First, check if this schema is a reference
            if (schema.Reference != null)
            {
                var referenceId = schema.Reference.Id;
                if (!string.IsNullOrEmpty(referenceId))
                {
                    // A reference gives a component path, so members line up with top-level
                    // registrations.
                    return "#/components/schemas/" + referenceId;
                }
            }

            // Try to use dedicated schema types
            if (!string.IsNullOrEmpty(schema.Type) && IsPrimitiveType(schema.Type))
            {
                return schema.Type;
            }
            
            // For array types with context, create a scoped array type name
            if (schema.Type == "array" && schema.Items != null)
            {
                // Inline array members are named after their element type, and an existing entry
                // under that name is reused.
                var elementTypeName = GetPropertyTypeName(schema.Items);
                var arrayTypeName = GenerateArrayTypeName(schema, "InlineMember" + SchemaHelper.ToIdentifier(elementTypeName));
                try { TypeRegistry.Find(arrayTypeName); }
                catch (KeyNotFoundException) { CreateAndRegisterArrayType(arrayTypeName, schema, elementTypeName); }
                return arrayTypeName;
            }
            
            // For object types without explicit name, create anonymous type
            if (schema.Type == "object" || schema.Properties?.Count > 0)
            {
                var objectTypeName = GenerateInlineObjectName(schema, "UnionMember");
                GenerateInlineObjectType(objectTypeName, schema);
                return objectTypeName;
            }
            
            // Handle nested unions
            if (schema.OneOf?.Count > 0 || schema.AnyOf?.Count > 0 || schema.AllOf?.Count > 0)
            {
                // Nested unions are named with the fixed context "NestedMember" and no parent.
                return GenerateUnionTypeName(schema, "NestedMember", null);
            }
            
            // Check for ambiguous schemas and return object type
            if (schema != null && 
                schema.Type == null && schema.Reference == null && 
                schema.Properties == null &&
                schema.OneOf == null && schema.AnyOf == null && schema.AllOf == null)
            {
                // Ambiguous schema - return object type
                return "object";
            }
            
            // Only schemas with a non-primitive, non-array, non-object type reach this fallback.
            return "any";  // Fallback for other unknown type cases
        }
        
        /// <summary>
        /// Checks if a string names a primitive schema type
        /// </summary>
        /// <param name="typeString">The string to check</param>
        /// <returns>True if it's a primitive type</returns>
        private bool IsPrimitiveType(string typeString)
        {
            return typeString == "string" || typeString == "number" || 
                   typeString == "integer" || typeString == "boolean";
        }
        
        /// <summary>
        /// Generates a scoped array type name based on parent context
        /// </summary>
        /// <param name="schema">The array schema</param>
        /// <param name="parentTypeName">The parent type name for scoping</param>
        /// <returns>Scoped array type name</returns>
        private string GenerateArrayTypeName(OpenApiSchema schema, string parentTypeName = null)
        {
            if (string.IsNullOrEmpty(parentTypeName))
            {
                // Fallback to simple naming for arrays without context
                return "InlineArray";
            }
            
            // Create scoped name based on parent type
            var scopedName = SchemaHelper.ToIdentifier(parentTypeName) + "Array";
            return scopedName;
        }
        
        /// <summary>
        /// Creates and registers an array type definition with the type registry
        /// </summary>
        /// <param name="arrayTypeName">The scoped array type name</param>
        /// <param name="arraySchema">The array schema</param>
        /// <param name="itemTypeName">The type name its caller resolved for the items, with no
        /// property or parent context, so an inline array item gets default scoped names</param>
        private void CreateAndRegisterArrayType(string arrayTypeName, OpenApiSchema arraySchema, string itemTypeName)
        {
            // Create array type registration
            var arrayTypeDetails = new ValidationRule
            {
                ItemTypeName = itemTypeName,
                IsNullable = arraySchema.Nullable,
                MinItems = arraySchema.MinItems,
                MaxItems = arraySchema.MaxItems,
                UniqueItems = arraySchema.UniqueItems,
                DefaultValue = ConvertDefaultValue(arraySchema.Default)
            };

            var arrayRegistration = new PathEntry
            {
                Name = NameHelper.SanitizeTypeName(arrayTypeName),
                FullReference = arrayTypeName,
                Info = SchemaKind.Array,
                ArrayInfo = arrayTypeDetails,
            };
            
            TypeRegistry.Register(arrayTypeName, arrayRegistration, arraySchema);
        }

        /// <summary>
        /// Generates a name for an inline object type from its title, shape or context
        /// </summary>
        /// <param name="schema">The schema to generate a name for</param>
        /// <param name="parentTypeName">The context name used as prefix</param>
        /// <returns>Inline object type name</returns>
        private string GenerateInlineObjectName(OpenApiSchema schema, string parentTypeName = null)
        {
            // Use the schema title if available
            if (!string.IsNullOrEmpty(schema.Title))
            {
                return NameHelper.SanitizeTypeName("#/components/schemas/" + schema.Title);
            }

            // Objects with an additionalProperties schema are dictionaries
            if (schema.AdditionalProperties != null)
            {
                // This call is made for its registration side effect only; its return value is
                // not used.
                GetPropertyTypeName(schema.AdditionalProperties, null, null);
                // For example, context "UnionMember" gives "UnionMemberDictionary".
                return (parentTypeName ?? "Inline") + "Dictionary";
            }

            // Derive the name from well-known properties
            if (schema.Properties?.Count > 0)
            {
                // Shape-based names can collide: any two objects having both "id" and "name" under
                // one context share a name, and so share one registration.
                if (schema.Properties.ContainsKey("id") && schema.Properties.ContainsKey("name"))
                {
                    return (parentTypeName ?? "Inline") + "Entity";
                }

                if (schema.Properties.ContainsKey("error") || schema.Properties.ContainsKey("message"))
                {
                    return (parentTypeName ?? "Inline") + "Error";
                }

                // First property in dictionary order; for example, context "UnionMember" with
                // first key "total" gives "UnionMemberWithTotal" under the namer's casing.
                var firstProperty = schema.Properties.First();
                var firstPropertyName = SchemaHelper.ToIdentifier(firstProperty.Key);
                return (parentTypeName ?? "Inline") + "With" + firstPropertyName;
            }

            return (parentTypeName ?? "Inline") + "Object";
        }

        /// <summary>
        /// Generates inline object type for members that don't have references
        /// </summary>
        /// <param name="objectTypeName">The generated name for the inline object type</param>
        /// <param name="schema">The schema definition for the inline object</param>
        private void GenerateInlineObjectType(string objectTypeName, OpenApiSchema schema)
        {
            // Check if we already have this type registered
            try
            {
                // The early return makes registration idempotent and stops recursion when
                // BuildProperties comes back to the same inline type.
                TypeRegistry.Find(objectTypeName);
                return; // Already exists, skip
            }
            catch (KeyNotFoundException)
            {
                // Continue with generation
            }

            // Create type details for the inline object type
            var inlineTypeDetails = new Document
            {
                Sections = BuildProperties(schema, objectTypeName, null),
                Keys = schema.Required?.ToList() ?? new List<string>(),
                AdditionalPropertiesAllowed = ResolveAdditionalPropertiesFlag(schema),
                AdditionalPropertiesType = GetAdditionalPropertiesTypeName(schema),
                MinProperties = schema.MinProperties, // Add property count validation
                MaxProperties = schema.MaxProperties,
                DefaultValue = ConvertDefaultValue(schema.Default),
                IsNullable = schema.Nullable,
                Discriminator = BuildDiscriminator(schema)
            };

            // Create type registration for the inline object
            var inlineTypeRegistration = new PathEntry
            {
                Name = NameHelper.SanitizeTypeName(objectTypeName),
                FullReference = objectTypeName,
                Info = SchemaKind.Object,
                ObjectInfo = inlineTypeDetails,
            };

            // Add the inline object type to registry
            TypeRegistry.Register(objectTypeName, inlineTypeRegistration, schema);
        }

        /// <summary>
        /// Determines whether additional properties are allowed for the schema
        /// </summary>
        /// <param name="schema">The OpenAPI schema containing type information</param>
        /// <returns>True if additional properties are defined or allowed</returns>
        protected bool? ResolveAdditionalPropertiesFlag(OpenApiSchema schema)
        {
            // With no additionalProperties schema, the flag follows AdditionalPropertiesAllowed.
            if (schema.AdditionalProperties == null)
            {
                // No additionalProperties definition, use additionalPropertiesAllowed
                return schema.AdditionalPropertiesAllowed; // Explicit boolean value
            }

            // If additionalProperties is defined, additional properties are allowed
            return true;
        }

        /// <summary>
        /// Resolves the type name of additional properties
        /// </summary>
        /// <param name="schema">The OpenAPI schema</param>
        /// <returns>Type name of additional properties or null if not allowed</returns>
        protected string GetAdditionalPropertiesTypeName(OpenApiSchema schema)
        {
            // The flag is checked first, so a schema that forbids extras yields null even if a
            // value schema is present.
            if (!schema.AdditionalPropertiesAllowed)
            {
                return null;
            }

            if (schema.AdditionalProperties == null && schema.AdditionalPropertiesAllowed)
            {
                return "object";
            }

            if (schema.AdditionalProperties != null)
            {
                return GetPropertyTypeName(schema.AdditionalProperties, null, null);
            }

            return null;
        }

        /// <summary>
        /// Creates the type registration for an array schema, registering nested inner arrays
        /// </summary>
        /// <param name="arrayTypeName">The array type name</param>
        /// <param name="arraySchema">The array schema</param>
        /// <returns>Array type registration</returns>
        protected PathEntry CreateArrayTypeSpec(string arrayTypeName, OpenApiSchema arraySchema)
        {
            // Unlike CreateAndRegisterArrayType, this method returns the entry and leaves
            // registration of the outer array to the caller; only inner arrays are registered
            // here.
            string itemTypeName;

            if (arraySchema.Items?.Type == "array")
            {
                // For example, "X_ArrayType" holding arrays of arrays gives "X_ArrayType_Inner",
                // then "X_ArrayType_Inner_Inner".
                var innerTypeName = arrayTypeName + "_Inner";
                var innerTypeDetails = CreateArrayTypeSpec(innerTypeName, arraySchema.Items);
                try { TypeRegistry.Find(innerTypeName); }
                catch (KeyNotFoundException) { TypeRegistry.Register(innerTypeName, innerTypeDetails, arraySchema.Items); }
                itemTypeName = innerTypeName;
            }
            else
            {
                // A null Items makes GetPropertyTypeName throw ArgumentException here.
                itemTypeName = GetPropertyTypeName(arraySchema.Items, arrayTypeName + "Item", arrayTypeName);
            }

            var arrayRegistration = new PathEntry
            {
                Name = NameHelper.SanitizeTypeName(arrayTypeName),
                FullReference = arrayTypeName,
                Info = SchemaKind.Array,
                ArrayInfo = new ValidationRule
                {
                    ItemTypeName = itemTypeName,
                    IsNullable = arraySchema.Nullable,
                    MinItems = arraySchema.MinItems,
                    MaxItems = arraySchema.MaxItems,
                    UniqueItems = arraySchema.UniqueItems
                }
            };

            return arrayRegistration;
        }

        /// <summary>
        /// Converts OpenAPI default values to TypeScript-compatible primitive values.
        /// Prevents serialization of complex objects that would generate invalid TypeScript default values.
        /// </summary>
        /// <param name="defaultValue">OpenAPI default value</param>
        /// <returns>TypeScript-compatible primitive value or null if not convertible</returns>
        protected object ConvertDefaultValue(Microsoft.OpenApi.Any.IOpenApiAny defaultValue)
        {
            if (defaultValue == null)
                return null;

            // For OpenApiObject, return it directly so templates can extract the value
            if (defaultValue is Microsoft.OpenApi.Any.OpenApiObject openApiObject)
            {
                // An object default is passed through unconverted, a primitive gives its value,
                // and every other value goes through ToString.
                return openApiObject; // Template will handle extracting .Value from this
            }

            return defaultValue switch
            {
                Microsoft.OpenApi.Any.OpenApiString value => value.Value,
                Microsoft.OpenApi.Any.OpenApiInteger value => value.Value,
                Microsoft.OpenApi.Any.OpenApiLong value => value.Value,
                Microsoft.OpenApi.Any.OpenApiFloat value => value.Value,
                Microsoft.OpenApi.Any.OpenApiDouble value => value.Value,
                Microsoft.OpenApi.Any.OpenApiBoolean value => value.Value,
                _ => defaultValue.ToString()
            };
        }

        /// <summary>
        /// Extracts discriminator information from OpenAPI schema for TypeScript union type guards.
        /// </summary>
        /// <param name="schema">OpenAPI schema to extract discriminator from</param>
        /// <returns>Discriminator details or null if not available</returns>
        protected DiscriminatorDefinition BuildDiscriminator(OpenApiSchema schema)
        {
            if (schema.Discriminator == null)
                return null;

            var discriminatorDetails = new DiscriminatorDefinition
            {
                PropertyName = schema.Discriminator.PropertyName,
                Mapping = new Dictionary<string, string>()
            };

            // Extract explicit mapping if available
            if (schema.Discriminator.Mapping != null)
            {
                foreach (var map in schema.Discriminator.Mapping)
                {
                    // The mapping is copied key by key, and a null mapping leaves an empty
                    // dictionary rather than null.
                    discriminatorDetails.Mapping[map.Key] = map.Value;
                }
            }

            return discriminatorDetails;
        }

        /// <summary>
        /// Resolves x-expandableFields extension to HashSet of field names
        /// </summary>
        /// <param name="schema">OpenAPI schema potentially containing x-expandableFields extension</param>
        /// <returns>HashSet of field names that support reference expansion</returns>
        protected HashSet<string> GetExpandableFields(OpenApiSchema schema)
        {
            var expandableFields = new HashSet<string>();
            
            if (schema.Extensions?.ContainsKey("x-expandableFields") == true)
            {
                // Only an array of strings counts; other JSON value types are ignored.
                var expandableFieldsExtension = schema.Extensions["x-expandableFields"] as Microsoft.OpenApi.Any.OpenApiArray;
                if (expandableFieldsExtension != null)
                {
                    foreach (var element in expandableFieldsExtension)
                    {
                        if (element is Microsoft.OpenApi.Any.OpenApiString stringElement)
                        {
                            expandableFields.Add(stringElement.Value);
                        }
                    }
                }
            }
            
            return expandableFields;
        }
    }
}
