using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Abstractions;
using App.Documents;
using App.Reflection.Proxies;
using Codegen.Angular;
using Codegen.Core;

namespace TypeScriptGeneration;

/// <summary>
/// Registers TypeScript interface definitions for extracted OpenAPI types
/// </summary>
internal class InterfaceTypeRegistrar : IModelWriter
{
    private readonly IFileWriter _typeService;
    
    /// <summary>
    /// Default constructor - creates its own type service
    /// </summary>
    public InterfaceTypeRegistrar() : this(new ModelGenerator())
    {
    }
    
    /// <summary>
    /// Constructor with dependency injection for the type service
    /// </summary>
    public InterfaceTypeRegistrar(IFileWriter typeService)
    {
        // The parameterless constructor supplies a ModelGenerator. Passing null explicitly fails
        // fast here.
        this._typeService = typeService ?? throw new ArgumentNullException(nameof(typeService));
    }
    
    /// <summary>
    /// Creates an interface definition for the extracted type and registers it
    /// </summary>
    public void RegisterInterface(
        SchemaDefinition definition,
        PathEntry extractedType,
        Dictionary<PathEntry, IMetadataBag> typeRegistry,
        Dictionary<PathEntry, ExtractionSelector> interfaceBuilders,
        GeneratorOptions? operationResolver = null)
    {
        // The argument checks run before the registry lookup, so a null argument throws even for a
        // type that is already registered.
        if (definition == null)
            throw new ArgumentNullException(nameof(definition));
        if (extractedType == null)
            throw new ArgumentNullException(nameof(extractedType));
        if (typeRegistry == null)
            throw new ArgumentNullException(nameof(typeRegistry));
        if (interfaceBuilders == null)
            throw new ArgumentNullException(nameof(interfaceBuilders));

        // Skip if already registered
        if (typeRegistry.ContainsKey(extractedType))
            return;

        // Two extracted types whose names sanitize to the same text get the same TypeScript name.
        // Only the PathEntry key keeps them apart in the registry.
        var actualName = SanitizeTypeName(extractedType.Name);
        
        // The callback stores the builder under the extracted type, so later steps can add members
        // to this interface.
        _typeService.GenerateNamedType(definition, actualName, operationResolver, builder =>
        {
            interfaceBuilders[extractedType] = builder;
        }, out var interfaceDefinition);

        // The registry entry is written after generation. Calling again for the same type returns
        // early at the ContainsKey check.
        typeRegistry[extractedType] = interfaceDefinition;
    }

    /// <summary>
    /// Sanitizes type names to ensure they are valid TypeScript identifiers in PascalCase
    /// </summary>
    private string? SanitizeTypeName(string? name)
    {
        // Null or empty names are passed through unchanged and are not replaced with a default
        // name.
        if (string.IsNullOrEmpty(name))
            return name;
        
        // Remove invalid characters
        var sanitized = Regex.Replace(name, @"[^\w]", "");
        
        // Ensure it doesn't start with a digit
        if (sanitized.Length > 0 && char.IsDigit(sanitized[0]))
            sanitized = "Type" + sanitized;
            
        return ToPascalCase(sanitized);
    }

    /// <summary>
    /// Converts a name to PascalCase, lowering names written entirely in upper case
    /// </summary>
    private string? ToPascalCase(string? name)
    {
        if (string.IsNullOrEmpty(name))
            return name;

        // A name already in Pascal form, such as "OrderItem", is returned untouched.
        if (name.Length > 1 && char.IsUpper(name[0]) && char.IsLower(name[1]))
            return name;

        // A name in all capitals is lowered after its first letter, so "USER_ID" becomes
        // "User_id". Underscores and digits count as upper case here.
        if (name.All(ch => !char.IsLetter(ch) || char.IsUpper(ch)))
            return char.ToUpperInvariant(name[0]) + name.Substring(1).ToLowerInvariant();

        // Otherwise only the first letter changes, so "orderItem" becomes "OrderItem".
        return char.ToUpperInvariant(name[0]) + name.Substring(1);
    }
}
