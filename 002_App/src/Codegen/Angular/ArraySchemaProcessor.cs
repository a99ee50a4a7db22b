/*
 * Turns OpenAPI schemas of kind Array into registry entries for the Angular generator.
 * ProcessArraySchema picks one of two paths: item schemas with oneOf or anyOf get a separately
 * emitted union type, and all others get their item type resolved by ExtractItemTypeName. Both
 * paths copy nullability, item bounds, uniqueness and the default into a ValidationRule, wrap it
 * in a PathEntry keyed by the raw schema name, and register it. The helper entries for nested
 * arrays, inline objects and empty item schemas are looked up with Find first; a
 * KeyNotFoundException counts as "not yet registered", so repeated runs reuse existing entries.
 */
using App.Documents;
using Codegen.Core;
using Microsoft.OpenApi.Any;
using Microsoft.OpenApi.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Codegen.Angular
{
    internal class ArraySchemaProcessor : ISchemaAliasWriter
    {
        /// <summary>
        /// Shared registry, read through Find and written through Register; every key is the
        /// unconverted schema name, not the NameHelper type name.
        /// </summary>
        private readonly ISchemaRegistry _types;
        private readonly ISchemaTypeMapper _annotations;
        private readonly ISchemaCollector _unionPattern;
        private readonly IReferenceNamer _typeNameResolver;

        public ArraySchemaProcessor(
            ISchemaRegistry types,
            ISchemaTypeMapper annotations,
            ISchemaCollector unionPattern,
            IReferenceNamer typeNameResolver)
        {
            _types = types;
            _annotations = annotations;
            _unionPattern = unionPattern;
            _typeNameResolver = typeNameResolver;
        }

        /// <summary>
        /// Schemas of any other kind return without registering anything. ExtractItemTypeName also
        /// calls this recursively for arrays nested inside arrays.
        /// </summary>
        public void ProcessArraySchema(string schemaName, OpenApiSchema schema)
        {
            // Only process schemas with "type: array"
            if (_annotations.DetermineKind(schema) != SchemaKind.Array)
                return;

            // Union handling wins whenever the items declare alternatives, even if they also have
            // a Type or Reference.
            if (HasUnionItemSchemas(schema))
            {
                ProcessUnionItemArray(schemaName, schema);
            }
            else
            {
                ProcessSimpleArray(schemaName, schema);
            }
        }

        /// <summary>
        /// With no Items schema, ItemTypeName stays null rather than throwing.
        /// </summary>
        private void ProcessSimpleArray(string schemaName, OpenApiSchema schema)
        {
            var descriptor = new ValidationRule
            {
                ItemTypeName = schema.Items != null ? ExtractItemTypeName(schemaName, schema.Items) : null,
                IsNullable = schema.Nullable,
                MinItems = schema.MinItems,
                MaxItems = schema.MaxItems,
                UniqueItems = schema.UniqueItems,
                DefaultValue = ExtractDefault(schema.Default)
            };

            var form = new PathEntry
            {
                Name = NameHelper.ToTypeName(schemaName),
                FullReference = schemaName,
                Info = SchemaKind.Array,
                ArrayInfo = descriptor
            };

            _types.Register(schemaName, form, schema);
        }

        /// <summary>
        /// The union schema passed on is the Items schema itself, and its generated name becomes
        /// the array's ItemTypeName. It is emitted before the array entry is registered.
        /// </summary>
        private void ProcessUnionItemArray(string schemaName, OpenApiSchema schema)
        {
            // Generate union type name like: ManufacturingOrderRoutingLinesItemUnion
            var unionTypeName = NameHelper.ToTypeName(schemaName) + "ItemUnion";

            _unionPattern.EmitSchema(unionTypeName, schema.Items);

            var descriptor = new ValidationRule
            {
                ItemTypeName = unionTypeName,  // Reference the generated union type
                IsNullable = schema.Nullable,
                MinItems = schema.MinItems,
                MaxItems = schema.MaxItems,
                UniqueItems = schema.UniqueItems,
                DefaultValue = ExtractDefault(schema.Default)
            };

            var form = new PathEntry
            {
                Name = NameHelper.ToTypeName(schemaName),
                FullReference = schemaName,
                Info = SchemaKind.Array,
                ArrayInfo = descriptor
            };

            _types.Register(schemaName, form, schema);
        }

        private bool HasUnionItemSchemas(OpenApiSchema schema)
        {
            // The null-conditional Count yields null when a list is absent, and null > 0 is false,
            // so missing and empty lists both count as no union.
            return schema.Items != null &&
                   (schema.Items.OneOf?.Count > 0 || schema.Items.AnyOf?.Count > 0);
        }

        /// <summary>
        /// The order of checks matters: a reference is returned as is before its Type is looked at,
        /// so referenced arrays and objects are never inlined here.
        /// </summary>
        private string ExtractItemTypeName(string parentName, OpenApiSchema? itemSchema)
        {
            if (itemSchema == null)
                throw new ArgumentException("Items schema cannot be null when extracting item type name");

            // Handle reference schemas
            if (itemSchema.Reference != null)
            {
                // The reference's ReferenceV3 string is preferred; only when it is null is a name
                // built from the reference type and id.
                return itemSchema.Reference.ReferenceV3
                    ?? _typeNameResolver.BuildComponentRef(itemSchema.Reference.Type, itemSchema.Reference.Id);
            }

            // Handle nested array types
            if (itemSchema.Type == "array")
            {
                // For parent "Matrix" this gives "Matrix_NestedArray", and one more level gives
                // "Matrix_NestedArray_NestedArray", so each depth gets its own key.
                var nestedArrayName = parentName + "_NestedArray";
                try
                {
                    _types.Find(nestedArrayName);
                    return nestedArrayName;
                }
                catch (KeyNotFoundException)
                {
                    ProcessArraySchema(nestedArrayName, itemSchema);
                    return nestedArrayName;
                }
            }

            // Handle object types with properties
            if (itemSchema.Type == "object" && itemSchema.Properties != null && itemSchema.Properties.Count > 0)
            {
                // Only objects with at least one property reach here; an object with no properties
                // has a non-empty Type and falls through to the primitive mapping below.
                var singularName = GetSingularName(parentName, itemSchema);
                try
                {
                    _types.Find(singularName);
                    return singularName;
                }
                catch (KeyNotFoundException)
                {
                    // The registered object entry has empty Sections and Keys; the item schema
                    // itself is stored with it through Register.
                    var objectEntry = new PathEntry
                    {
                        Name = NameHelper.ToTypeName(singularName),
                        FullReference = singularName,
                        Info = SchemaKind.Object,
                        ObjectInfo = new Document
                        {
                            Sections = new Dictionary<string, Section>(),
                            Keys = new List<string>(),
                            AdditionalPropertiesAllowed = false
                        }
                    };

                    _types.Register(singularName, objectEntry, itemSchema);
                    return singularName;
                }
            }

            // Handle simple primitive types
            if (!string.IsNullOrEmpty(itemSchema.Type))
            {
                // Type and format are mapped together, so the same type can give different names
                // for different formats.
                return _typeNameResolver.MapSchemaType(itemSchema.Type, itemSchema.Format);
            }

            // Empty schema {} - create a special "any" type
            var anyTypeName = parentName + "_AnyItem";
            // A schema with neither Reference nor Type, such as {}, gets "<parent>_AnyItem", e.g.
            // "Tags_AnyItem" for parent "Tags".
            try
            {
                _types.Find(anyTypeName);
                return anyTypeName;
            }
            catch (KeyNotFoundException)
            {
                // Registered as a free-form, non-nullable entry that uses the item value directly.
                var anyEntry = new PathEntry
                {
                    Name = NameHelper.ToTypeName(anyTypeName),
                    FullReference = anyTypeName,
                    Info = SchemaKind.Any,
                    FreeFormInfo = new TreeNode
                    {
                        FreeFormKind = ServiceKind.Object,
                        Description = "Array item with empty schema (any type allowed)",
                        UseDirectValue = true,
                        IsNullable = false
                    }
                };

                _types.Register(anyTypeName, anyEntry, itemSchema);
                return anyTypeName;
            }
        }

        /// <summary>
        /// An OpenApiArray default is returned as the object itself; every other default, including
        /// objects and numbers, becomes its ToString text.
        /// </summary>
        private object? ExtractDefault(IOpenApiAny? defaultValue)
        {
            if (defaultValue == null)
                return null;

            if (defaultValue is OpenApiArray arr)
            {
                return arr;
            }

            return defaultValue?.ToString();
        }

        /// <summary>
        /// Works on the converted type name. For names "OrderLines", "OrderItems", "PartList",
        /// "ValueArray", "Tags" and "Data" it returns "OrderLineItem", "OrderItem", "PartItem",
        /// "ValueItem", "TagItem" and "DataItem".
        /// </summary>
        private string GetSingularName(string parentName, OpenApiSchema itemSchema)
        {
            // Convert ManufacturingOrderRoutingLines to ManufacturingOrderRoutingLineItem
            // This creates unique names for array items
            var typeName = NameHelper.ToTypeName(parentName);

            // Handle common patterns: Lines -> LineItem, Items -> Item, List -> Item
            string suffix;
            // The Items rule must be checked before the general "s" rule, or "OrderItems" would
            // become "OrderItemItem". Matching ignores case, but only the suffix is replaced, so
            // "ORDERLINES" gives "ORDERLineItem".
            if (typeName.EndsWith("Lines", StringComparison.OrdinalIgnoreCase))
            {
                suffix = typeName.Substring(0, typeName.Length - 5) + "LineItem";
            }
            else if (typeName.EndsWith("Items", StringComparison.OrdinalIgnoreCase))
            {
                // Only the trailing "s" is dropped, keeping "Item" from the original name.
                suffix = typeName.Substring(0, typeName.Length - 1);
            }
            else if (typeName.EndsWith("List", StringComparison.OrdinalIgnoreCase))
            {
                suffix = typeName.Substring(0, typeName.Length - 4) + "Item";
            }
            else if (typeName.EndsWith("Array", StringComparison.OrdinalIgnoreCase))
            {
                suffix = typeName.Substring(0, typeName.Length - 5) + "Item";
            }
            else if (typeName.EndsWith("s", StringComparison.OrdinalIgnoreCase))
            {
                suffix = typeName.Substring(0, typeName.Length - 1) + "Item";
            }
            else
            {
                suffix = typeName + "Item";
            }

            return suffix;
        }
    }
}
