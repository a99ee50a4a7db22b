using System;
using System.Collections.Generic;
using System.Linq;
using Abstractions;
using App.Documents;
using App.Reflection.Proxies;
using BuilderSchemaDefinition = Builders.Properties.SchemaDefinition;
using ResolvedDefinition = Builders.Properties.ResolvedDefinition;

namespace TypeScriptGeneration;

/// <summary>
/// Factory for creating generic TypeScript interface definitions and their type aliases
/// </summary>
internal class GenericTypeFactory : IServiceBuilder
{
    /// <summary>
    /// Creates an interface definition with type parameters and optional named properties
    /// </summary>
    public BuilderSchemaDefinition CreateGenericType(SchemaDefinition definition, string? typeName, string[] typeParameters, Dictionary<string, string>? attributes = null)
    {
        // The guards run before CreateInterface, so a bad argument never leaves a half-built
        // interface behind in the definition.
        if (definition == null)
            throw new ArgumentNullException(nameof(definition));
        if (string.IsNullOrEmpty(typeName))
            throw new ArgumentException("Type name cannot be null or empty", nameof(typeName));
        if (typeParameters == null || typeParameters.Length == 0)
            throw new ArgumentException("Type parameters cannot be null or empty", nameof(typeParameters));

        BuilderSchemaDefinition? interfaceDefinition = null;
        definition.CreateInterface(typeName, builder =>
        {
            // Add type parameters first
            builder.Configure(rules =>
            {
                // Type parameters are mapped in array order, and that order is the order they take
                // in the generated interface.
                foreach (var typeParameter in typeParameters)
                {
                    // A null target keeps the name as an open type parameter rather than binding
                    // it to a concrete type.
                    rules.MapNamedType(typeParameter, (string?)null);
                }
            });

            // Add properties during construction if provided
            if (attributes != null && attributes.Any())
            {
                // Properties are added in a second Configure pass, after every type parameter
                // exists, so a property type can refer to one of them.
                builder.Configure(properties =>
                {
                    foreach (var attr in attributes)
                    {
                        // Each dictionary key becomes the property name and its value the type
                        // text. Every property is added as required.
                        properties.AddNamedProperty(attr.Key, attr.Value, null, false);
                    }
                });
            }
        }, out interfaceDefinition);

        // This is the value set through the out parameter of CreateInterface.
        return interfaceDefinition;
    }

    /// <summary>
    /// Creates a type alias for a generic definition with the given type arguments
    /// </summary>
    public ResolvedDefinition CreateGenericImplementation(SchemaDefinition definition, BuilderSchemaDefinition genericDefinition, string? implementationName, IEnumerable<IMetadataBag> typeArguments, Dictionary<PathEntry, IMetadataBag> typeRegistry, PathEntry extractedType)
    {
        if (definition == null)
            throw new ArgumentNullException(nameof(definition));
        if (genericDefinition == null)
            throw new ArgumentNullException(nameof(genericDefinition));
        if (string.IsNullOrEmpty(implementationName))
            throw new ArgumentException("Implementation name cannot be null or empty", nameof(implementationName));
        // Any() enumerates the sequence once here, and ResolveDefinition enumerates it again, so a
        // lazy or one-shot sequence is read twice.
        if (typeArguments == null || !typeArguments.Any())
            throw new ArgumentException("Type arguments cannot be null or empty", nameof(typeArguments));
        if (typeRegistry == null)
            throw new ArgumentNullException(nameof(typeRegistry));
        if (extractedType == null)
            throw new ArgumentNullException(nameof(extractedType));

        ResolvedDefinition? typeAlias = null;
        // The alias binds the generic definition to the given type arguments in the order they are
        // enumerated.
        definition.ResolveDefinition(genericDefinition, typeArguments, out typeAlias);
        
        // Register the type alias with the extracted type
        typeRegistry[extractedType] = typeAlias;
        
        return typeAlias;
    }

    /// <summary>
    /// Creates an interface definition with the specified name and builder action
    /// </summary>
    public BuilderSchemaDefinition CreateGenericTypeWithBuilder(SchemaDefinition definition, string? typeName, Action<ISchemaNode> builderAction)
    {
        if (definition == null)
            throw new ArgumentNullException(nameof(definition));
        if (string.IsNullOrEmpty(typeName))
            throw new ArgumentException("Type name cannot be null or empty", nameof(typeName));
        if (builderAction == null)
            throw new ArgumentNullException(nameof(builderAction));

        BuilderSchemaDefinition? interfaceDefinition = null;
        // The caller's action does all the configuring. This method adds no type parameters or
        // properties of its own.
        definition.CreateInterface(typeName, builderAction, out interfaceDefinition);
            
        return interfaceDefinition;
    }
}
