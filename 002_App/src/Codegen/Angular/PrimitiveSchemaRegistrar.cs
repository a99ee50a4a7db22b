/*
 * Fills the shared schema registry with built-in types before document processing: seven primitive
 * names plus generic "object" and "dictionary" entries. Each entry is a PathEntry whose name and
 * full reference equal the type name, tagged with a kind and metadata, and registered with a
 * minimal OpenApiSchema. Each registration first probes the registry and returns early if the name
 * exists. Calling RegisterPrimitiveSchemas again therefore adds no duplicates and keeps earlier
 * definitions.
 */
using App.Documents;
using Codegen.Core;
using Microsoft.OpenApi.Models;

namespace Codegen.Angular;

using System.Collections.Generic;

/// <summary>
/// Built-in schema initializer implementation.
/// </summary>
internal class PrimitiveSchemaRegistrar : Codegen.Core.IStartable
{
    private readonly ISchemaRegistry _schemaManager;

    public PrimitiveSchemaRegistrar(ISchemaRegistry schemaManager)
    {
        _schemaManager = schemaManager;
    }

    public void RegisterPrimitiveSchemas()
    {
        // TypeScript primitive types
        InitializePrimitiveType("string");
        InitializePrimitiveType("integer");
        InitializePrimitiveType("number");
        InitializePrimitiveType("boolean");
        InitializePrimitiveType("null");
        InitializePrimitiveType("Date");
        // What a type mapping to long resolves to (SchemaNameHelper.MappedTypeName)
        InitializePrimitiveType("bigint");

        // TypeScript generic types
        InitializeGenericType();
        InitializeDictionaryType();
    }

    /// <summary>
    /// Initializes a primitive type schema.
    /// </summary>
    private void InitializePrimitiveType(string typeName)
    {
        // An existing entry wins: a schema registered earlier under this name is left untouched,
        // metadata included.
        if (HasSchema(typeName))
        {
            return;
        }

        var definition = new PathEntry();
        definition.Name = typeName;
        definition.FullReference = typeName;
        definition.Info = SchemaKind.Primitive;

        var metadata = new FieldOptions();
        // Title holds the format-style name from GetTypeScriptModelType. For example, "integer"
        // gives "int32" and "Date" gives "date-time", while "null" and "bigint" give null.
        metadata.Title = GetTypeScriptModelType(typeName);
        // Of the seven primitives, only "null" is flagged nullable.
        metadata.IsNullable = typeName == "null";
        definition.PrimitiveInfo = metadata;

        // The OpenAPI schema's Type is the registry name itself, so "Date" and "bigint" are also
        // stored as type strings.
        var openApiSchema = new OpenApiSchema
        {
            Type = typeName
        };

        _schemaManager.Register(typeName, definition, openApiSchema);
    }

    /// <summary>
    /// Initializes the generic 'object' type.
    /// </summary>
    private void InitializeGenericType()
    {
        if (HasSchema("object"))
        {
            return;
        }

        var definition = new PathEntry();
        definition.Name = "object";
        definition.FullReference = "object";
        definition.Info = SchemaKind.Generic;

        var genericMetadata = new TreeNode();
        genericMetadata.FreeFormKind = ServiceKind.None;
        genericMetadata.IsNullable = false;
        genericMetadata.Description = "Generic object type";
        definition.FreeFormInfo = genericMetadata;

        // Both "object" and "dictionary" use OpenAPI type "object". They differ only in registry
        // key and description.
        _schemaManager.Register("object", definition, new OpenApiSchema { Type = "object" });
    }

    /// <summary>
    /// Initializes the 'dictionary' type for Dictionary&lt;string, object&gt; patterns.
    /// </summary>
    private void InitializeDictionaryType()
    {
        if (HasSchema("dictionary"))
        {
            return;
        }

        var definition = new PathEntry();
        definition.Name = "dictionary";
        definition.FullReference = "dictionary";
        definition.Info = SchemaKind.Generic;

        var genericMetadata = new TreeNode();
        genericMetadata.FreeFormKind = ServiceKind.None;
        genericMetadata.IsNullable = false;
        genericMetadata.Description = "Dictionary/map type";
        definition.FreeFormInfo = genericMetadata;

        _schemaManager.Register("dictionary", definition, new OpenApiSchema { Type = "object" });
    }

    /// <summary>
    /// Checks if a schema is already registered.
    /// </summary>
    private bool HasSchema(string typeName)
    {
        // Presence is tested by calling Find and catching KeyNotFoundException. Any other
        // exception from Find propagates and aborts the registration.
        try
        {
            _schemaManager.Find(typeName);
            return true;
        }
        catch (KeyNotFoundException)
        {
            return false;
        }
    }

    /// <summary>
    /// Maps TypeScript type names to metadata ModelType format.
    /// </summary>
    private string GetTypeScriptModelType(string typeName)
    {
        // Names not listed here, such as "bigint", fall to the default arm and yield null.
        return typeName switch
        {
            "string" => "string",
            "integer" => "int32",
            "number" => "double",
            "boolean" => "boolean",
            "Date" => "date-time",
            "null" => null,
            _ => null
        };
    }
}
