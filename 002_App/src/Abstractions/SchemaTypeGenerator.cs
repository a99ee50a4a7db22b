using System;
using System.Collections.Generic;
using System.Linq;
using App.Documents;
using App.Reflection.Proxies;
using Codegen.Core;

namespace Abstractions;

/// <summary>
/// Generates TypeScript type definitions for dictionary schemas and arrays of primitive items.
/// </summary>
internal class SchemaTypeGenerator
{
    /// <summary>
    /// Never reassigned; every generated alias name is also added to its
    /// DictionaryTypeNames so later lookups can see it.
    /// </summary>
    private ComponentsModel components;
    /// <summary>
    /// Keyed by schema FullReference; holds the generated alias name and, after Build, the module
    /// that declares it.
    /// </summary>
    private readonly Dictionary<string, (string, IResolverSource)> dictionaryTypes;
    private readonly ITypeSanitizer typeSanitizer;

    public SchemaTypeGenerator(ComponentsModel components, ITypeSanitizer typeSanitizer)
    {
        this.components = components;
        dictionaryTypes = [];
        this.typeSanitizer = typeSanitizer;
    }

    /// <summary>
    /// Generates TypeScript dictionary types and primitive array types found in the schema.
    /// </summary>
    /// <param name="definition">The API definition.</param>
    /// <param name="extractedTypes">The extracted types from schema analysis.</param>
    /// <param name="angularOptions">The generation options.</param>
    /// <returns>The generated module, or null if no types need to be generated.</returns>
    public IResolverSource? Build(
        SchemaDefinition definition,
        List<PathEntry> extractedTypes,
        GeneratorOptions? angularOptions = null)
    {
        if (definition == null)
        {
            throw new ArgumentNullException(nameof(definition));
        }

        if (extractedTypes == null)
        {
            throw new ArgumentNullException(nameof(extractedTypes));
        }

        // Find Dictionary types that need TypeScript definitions
        var dictionaryClasses = extractedTypes
            .Where(t => t.Info == SchemaKind.Dictionary && IsInUse(t))
            .ToList();

        // Find Array types whose items are primitive types
        var unresolvedArrayTypes = extractedTypes
            .Where(t => t.Info == SchemaKind.Array && HasPrimitiveItemType(t) && IsInUse(t))
            .ToList();

        // Returning null here leaves the registry and the components model untouched, so no empty
        // module is produced.
        if (!dictionaryClasses.Any() && !unresolvedArrayTypes.Any())
        {
            return null;
        }

        // Generate dictionary types
        IResolverSource? dictionaryModule = null;
        // The writer callbacks run inside AddFile, so the registry entries they add carry a null
        // module until the loop below rebuilds them.
        definition.AddFile("dictionary-types", declarations =>
        {
            declarations.Configure(writer =>
            {
                // Generate Dictionary class types
                foreach (var dictType in dictionaryClasses)
                {
                    GenerateDictionaryType(writer, dictType, extractedTypes);
                }

                // Generate Array types for primitive item types
                foreach (var arrayType in unresolvedArrayTypes)
                {
                    GenerateUnresolvedArrayType(writer, arrayType);
                }
            });
        }, out dictionaryModule);

        // Update the type outputs to reference the dictionary module
        var oldDictionaryTypes = this.dictionaryTypes.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        this.dictionaryTypes.Clear();
        foreach (var mapping in oldDictionaryTypes) {
            // Entries left from an earlier Build call are also repointed to this newest module.
            this.dictionaryTypes[mapping.Key] = (mapping.Value.Item1, dictionaryModule!);
        }

        // SetDictionaryTypesFile runs only after the registry points at the module, so anything
        // reading the registry during it sees the final module.
        components.SetDictionaryTypesFile(dictionaryModule);
        return dictionaryModule;
    }

    /// <summary>
    /// Generates a TypeScript type for a Dictionary schema.
    /// </summary>
    /// <param name="writer">The declaration writer to add the type to.</param>
    /// <param name="dictType">The dictionary type information.</param>
    /// <param name="allTypes">All extracted types for reference resolution.</param>
    private void GenerateDictionaryType(DeclarationWriter writer, PathEntry dictType, List<PathEntry> allTypes)
    {
        // A dictionary with no item schema produces no alias and is left out of the registry.
        if (dictType.DictionaryInfo == null)
        {
            return;
        }

        var typeName = GenerateTypeVariableName(dictType.Name);
        var itemType = dictType.DictionaryInfo.Description;

        // Handle array types
        if (itemType == "array")
        {
            writer.AddDefinition(
                "export type " + typeName + " = Record<string, Array<$itemType>>;",
                expression => expression.SetPlaceholder("$itemType", typeof(object)));
            components.DictionaryTypeNames.Add(typeName);
        }
        else
        {
            // For object types, resolve item type if available
            var resolvedType = ResolveSchemaTypeToTypeScriptType(itemType);

            if (resolvedType is Type valueType)
            {
                // Item type is resolved to a primitive type
                writer.AddDefinition(
                    "export type " + typeName + " = Record<string, $valueType>;",
                    expression => expression.SetPlaceholder("$valueType", valueType));
                components.DictionaryTypeNames.Add(typeName);
            }
            else if (resolvedType is string key && key.StartsWith("#/"))
            {
                // Type is referenced by reference
                var referencedType = allTypes.FirstOrDefault(t => t.FullReference == key);
                if (referencedType == null)
                {
                    // Retries with the leading '#' removed, for entries whose FullReference is
                    // stored as "/components/schemas/Pet".
                    var trimmedKey = key.TrimStart('#');
                    referencedType = allTypes.FirstOrDefault(t => t.FullReference == trimmedKey);
                }

                ExtractedValue? resolvedValue = null;
                if (referencedType != null)
                {
                    resolvedValue = typeSanitizer.ResolveSchema(referencedType);
                }

                if (resolvedValue != null)
                {
                    // Preference order is binding, then name, then CLR type, then object; the
                    // first one present decides the value type.
                    if (resolvedValue.GetBinding() != null)
                    {
                        writer.AddDefinition(
                            "export type " + typeName + " = Record<string, $valueType>;",
                            expression => expression.SetPlaceholder("$valueType", resolvedValue.GetBinding()));
                    }
                    else if (!string.IsNullOrEmpty(resolvedValue.GetName()))
                    {
                        // Try to resolve the schema type to a TypeScript type
                        var resolvedTypeScriptType = ResolveDictionaryItemType(resolvedValue.GetName());
                        if (resolvedTypeScriptType is Type csharpType)
                        {
                            writer.AddDefinition(
                                "export type " + typeName + " = Record<string, $valueType>;",
                                expression => expression.SetPlaceholder("$valueType", csharpType));
                        }
                        else if (resolvedTypeScriptType is string typeString)
                        {
                            writer.AddDefinition(
                                "export type " + typeName + " = Record<string, $valueType>;",
                                expression => expression.SetPlaceholder("$valueType", typeString));
                        }
                        else
                        {
                            // Unresolved - fallback to object
                            writer.AddDefinition(
                                "export type " + typeName + " = Record<string, $valueType>;",
                                expression => expression.SetPlaceholder("$valueType", typeof(object)));
                        }
                    }
                    else if (resolvedValue.GetClrType() != null)
                    {
                        writer.AddDefinition(
                            "export type " + typeName + " = Record<string, $valueType>;",
                            expression => expression.SetPlaceholder("$valueType", resolvedValue.GetClrType()));
                    }
                    else
                    {
                        // Generic fallback - use object
                        writer.AddDefinition(
                            "export type " + typeName + " = Record<string, $valueType>;",
                            expression => expression.SetPlaceholder("$valueType", typeof(object)));
                    }
                }
                else
                {
                    // Generic object - use object as value type
                    writer.AddDefinition(
                        "export type " + typeName + " = Record<string, $valueType>;",
                        expression => expression.SetPlaceholder("$valueType", typeof(object)));
                }
                components.DictionaryTypeNames.Add(typeName);
            }
            else
            {
                // Non-reference complex names are written verbatim, so "Pet" yields "export type X
                // = Record<string, Pet>;".
                writer.AddTypeList(string.Format("export type {0} = Record<string, {1}>;", typeName, resolvedType));
                components.DictionaryTypeNames.Add(typeName);
            }
        }
        // Registration happens even on the object fallback paths, so GetTypeName finds every alias
        // this method wrote.
        this.dictionaryTypes[dictType.FullReference] = (typeName, null!);
    }

    /// <summary>
    /// Resolves a schema type to a TypeScript type.
    /// </summary>
    private static object? ResolveSchemaTypeToTypeScriptType(string schemaType)
    {
        // Handle primitive types - prefer .NET types
        switch (schemaType)
        {
            case "string":
                return typeof(string);
            case "integer":
                return typeof(int);
            case "number":
                return typeof(double);
            case "float":
                return typeof(float);
            case "double":
                return typeof(double);
            case "long":
                return typeof(long);
            case "int32":
                return typeof(int);
            case "int64":
                return typeof(long);
            case "boolean":
                return typeof(bool);
            case "any":
                return typeof(object);
            case "object":
                return typeof(object);
            default:
                // For complex types, treat as potential schema type
                return schemaType;
        }
    }

    /// <summary>
    /// Generates a type variable name from a reference key.
    /// </summary>
    private string GenerateTypeVariableName(string referenceKey)
    {
        if (string.IsNullOrEmpty(referenceKey))
        {
            return "UnknownType";
        }

        // If the key contains dashes, pascalize each part individually
        if (referenceKey.Contains("-"))
        {
            var parts = referenceKey.Split('-');
            var pascalizedParts = parts.Select(part => part.Length > 0 ? char.ToUpper(part[0]) + part.Substring(1) : "");
            // A key made only of separators, such as "-", joins to an empty string, and indexing
            // result[0] then throws.
            var result = string.Join("", pascalizedParts);

            // Ensure the result doesn't start with a number
            return char.IsDigit(result[0]) ? "_" + result : result;
        }
        // If the key contains underscores, pascalize each part individually
        else if (referenceKey.Contains("_"))
        {
            var parts = referenceKey.Split('_');
            var pascalizedParts = parts.Select(part => part.Length > 0 ? char.ToUpper(part[0]) + part.Substring(1) : "");
            var result = string.Join("", pascalizedParts);

            // Ensure the result doesn't start with a number
            return char.IsDigit(result[0]) ? "_" + result : result;
        }
        else
        {
            // No dashes or underscores, simple pascalization
            // Handle names that start with a number by prefixing with underscore

            if (char.IsDigit(referenceKey[0]))
            {
                // ToUpper has no effect on a digit; only the underscore changes the name.
                return "_" + char.ToUpper(referenceKey[0]) + referenceKey.Substring(1);
            }
            else
            {
                return char.ToUpper(referenceKey[0]) + referenceKey.Substring(1);
            }
        }
    }

    /// <summary>
    /// Gets the generated type name for a schema reference.
    /// </summary>
    /// <param name="reference">The schema reference.</param>
    /// <returns>The generated type name, or null if none was generated.</returns>
    public string? GetTypeName(string reference)
    {
        if (!this.dictionaryTypes.TryGetValue(reference, out var entry))
        {
            return null;
        }
        return entry.Item1;
    }

    /// <summary>
    /// Gets the dictionary types that were generated.
    /// </summary>
    public IReadOnlyDictionary<string, (string, IResolverSource)> Registry => this.dictionaryTypes;

    /// <summary>
    /// Generates a TypeScript type alias for an array of primitive items.
    /// </summary>
    /// <param name="writer">The declaration writer to add the type to.</param>
    /// <param name="arrayType">The array type information.</param>
    private void GenerateUnresolvedArrayType(DeclarationWriter writer, PathEntry arrayType)
    {
        if (arrayType.ArrayInfo == null)
        {
            return;
        }

        // Only string, number, integer, boolean and any reach this method, so the Type branch is
        // the one normally taken.
        var typeName = GenerateTypeVariableName(arrayType.Name);
        var itemType = arrayType.ArrayInfo.ItemTypeName;
        var resolvedType = ResolveSchemaTypeToTypeScriptType(itemType);

        if (resolvedType is Type elementType)
        {
            writer.AddDefinition(
                "export type " + typeName + " = $itemType[];",
                expression => expression.SetPlaceholder("$itemType", elementType));
            components.DictionaryTypeNames.Add(typeName);
        }
        else
        {
            writer.AddTypeList(string.Format("export type {0} = {1}[];", typeName, resolvedType));
            components.DictionaryTypeNames.Add(typeName);
        }
        this.dictionaryTypes[arrayType.FullReference] = (typeName, null!);
    }

    /// <summary>
    /// Checks if an array type has a primitive item type.
    /// </summary>
    /// <param name="typeInfo">The type to check.</param>
    /// <returns>True if the item type is primitive.</returns>
    private bool HasPrimitiveItemType(PathEntry typeInfo)
    {
        if (typeInfo.ArrayInfo == null)
        {
            return false;
        }
        var itemType = typeInfo.ArrayInfo.ItemTypeName;
        return IsPrimitiveType(itemType);
    }

    /// <summary>
    /// Checks if a type should be generated, based on its reference and name.
    /// </summary>
    /// <param name="typeInfo">The type to check.</param>
    /// <returns>True if the type should be generated.</returns>
    private bool IsInUse(PathEntry typeInfo)
    {
        if (string.IsNullOrEmpty(typeInfo.FullReference))
        {
            return false;
        }
        // Component schemas are always generated; the name checks below apply only to other
        // references.
        if (typeInfo.FullReference.StartsWith("#/components/schemas/"))
        {
            return true;
        }
        // Names containing "parameters_" are skipped; the second Contains is always true once the
        // first one holds.
        if (typeInfo.Name != null && typeInfo.Name.Contains("parameters_") && typeInfo.Name.Contains("_"))
        {
            return false;
        }
        // A name longer than 50 characters with no space is skipped when it is not a component
        // schema.
        if (typeInfo.Name != null && typeInfo.Name.Length > 50 && !typeInfo.Name.Contains(" "))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Determines if a type is a primitive type based on its name.
    /// </summary>
    /// <param name="typeName">The type name to check.</param>
    /// <returns>True if the type is a primitive type.</returns>
    private bool IsPrimitiveType(string typeName)
    {
        // A narrower list than ResolveSchemaTypeToTypeScriptType: format names such as "int64" or
        // "float" do not count.
        return typeName == "string" || typeName == "number" || typeName == "integer" || typeName == "boolean" || typeName == "any"
            || typeName == "bigint"; // what a type mapping to long names
    }

    /// <summary>
    /// Resolves a dictionary item type to TypeScript.
    /// </summary>
    /// <param name="itemType">The item type to resolve.</param>
    /// <returns>The resolved TypeScript type.</returns>
    private object ResolveDictionaryItemType(string? itemType)
    {
        if (string.IsNullOrEmpty(itemType))
        {
            return typeof(object);
        }

        // Try to resolve as primitive type first
        var typeScriptType = ResolvePrimitiveType(itemType!);
        if (typeScriptType is not null)
        {
            return typeScriptType;
        }

        // Check if it's already a TypeScript-compatible type
        if (IsTypeScriptCompatibleType(itemType!))
        {
            return itemType!;
        }

        // Check if it's a type that has already been generated
        if (IsDictionaryType(itemType!))
        {
            return itemType!;
        }

        // Fallback to object
        return typeof(object);
    }

    /// <summary>
    /// Resolves primitive types to TypeScript.
    /// </summary>
    private static Type? ResolvePrimitiveType(string itemType)
    {
        return itemType?.ToLowerInvariant() switch
        {
            "string" => typeof(string),
            "number" => typeof(double),
            "integer" => typeof(int),
            "boolean" => typeof(bool),
            "bool" => typeof(bool),
            "float" => typeof(float),
            "double" => typeof(double),
            "long" => typeof(long),
            "int32" => typeof(int),
            "int64" => typeof(long),
            "date" => typeof(DateTime),
            "datetime" => typeof(DateTime),
            "guid" => typeof(Guid),
            "uuid" => typeof(Guid),
            "decimal" => typeof(decimal),
            "byte" => typeof(byte),
            "binary" => typeof(byte[]),
            "any" => typeof(object),
            "object" => typeof(object),
            _ => null
        };
    }

    /// <summary>
    /// Checks if the type is already compatible with TypeScript.
    /// </summary>
    private static bool IsTypeScriptCompatibleType(string itemType)
    {
        if (string.IsNullOrEmpty(itemType))
        {
            return false;
        }

        return itemType switch
        {
            "string" or "number" or "boolean" or "any" or "unknown" or "void" or "never" or "object" or "null" or "undefined" or "symbol" or "bigint" or "Blob" or "File" or "FormData" or "URLSearchParams" or "ReadableStream" or "WritableStream" or "TransformStream" or "ArrayBuffer" or "DataView" or "Int8Array" or "Uint8Array" or "Uint8ClampedArray" or "Int16Array" or "Uint16Array" or "Int32Array" or "Uint32Array" or "Float32Array" or "Float64Array" or "BigInt64Array" or "BigUint64Array" => true,
            _ => false
        };
    }

    /// <summary>
    /// Checks if the type name is already registered in the components model.
    /// </summary>
    private bool IsDictionaryType(string itemType)
    {
        if (string.IsNullOrEmpty(itemType))
        {
            return false;
        }

        if (components.ModelTypeNames.Contains(itemType))
        {
            return true;
        }

        if (components.AliasTypeNames.Contains(itemType))
        {
            return true;
        }

        // Check against generated dictionary types
        if (components.DictionaryTypeNames.Contains(itemType))
        {
            return true;
        }

        return false;
    }
}
