using System;
using System.Collections.Generic;
using System.Linq;
using Abstractions;
using App.Documents;
using App.Reflection.Proxies;
using TypeDescriptor = Abstractions.TypeDescriptor;
using Codegen.Core;

namespace TypeScriptGeneration;

/// <summary>
/// Union type generator that emits union type declarations and resolves TypeScript type names.
/// </summary>
internal class UnionTypeGenerator : ITemplateRenderer
{
    private readonly ComponentsModel _components;
    private readonly IInterfaceBuilder _detectionService;
    private readonly IResponseWriter _typeAliasWriter;
    private readonly IAngularTypeMapper _descriptorBuilder;

    public UnionTypeGenerator(
        ComponentsModel components,
        IInterfaceBuilder detectionService,
        IResponseWriter typeAliasWriter,
        IAngularTypeMapper descriptorBuilder)
    {
        _components = components;
        _detectionService = detectionService;
        _typeAliasWriter = typeAliasWriter;
        _descriptorBuilder = descriptorBuilder;
    }

    /// <summary>
    /// Generates union type declarations for the extracted types.
    /// </summary>
    /// <param name="definition">The definition to add union types to</param>
    /// <param name="extractedTypes">List of types that might be union types</param>
    /// <param name="options">Optional generator options</param>
    /// <param name="customFile">Optional file that the union types file imports from.</param>
    /// <returns>The file where union types were created, or null if no union types were found</returns>
    public IResolverSource? GenerateUnionType(SchemaDefinition definition, List<PathEntry> extractedTypes, GeneratorOptions? options = null, IResolverSource? customFile = null)
    {
        if (definition == null)
            throw new ArgumentNullException(nameof(definition));
        if (extractedTypes == null)
            throw new ArgumentNullException(nameof(extractedTypes));

        // Add extracted types to context
        _components.SchemaRegistry.AddRange(extractedTypes);
        
        // Detect union types using service layer
        var detectionResult = _detectionService.BuildSchema(extractedTypes);
        
        // If no union types found, return null
        if (!detectionResult.Entries.Any())
            return null;

        // Set only through the out parameter of AddFile; when it stays null, the loop below
        // registers nothing and the null is still passed to RegisterUnionTypeFile.
        IResolverSource? unionTypesFile = null;

        definition.AddFile("union-types", declarations =>
        {
            if (customFile != null)
            {
                declarations.Configure(writer => writer.AddImport(customFile));
            }

            // UnionTypes is removed from the modifiers before EmitHelperTypes sees the batch, so
            // the helper pass never emits that kind itself.
            detectionResult.Modifiers.Remove(ParamKind.UnionTypes);

            // Helper types are emitted before the aliases, so they come first in the file.
            _typeAliasWriter.EmitHelperTypes(declarations, detectionResult);

            declarations.Configure(writer =>
            {
                foreach (var unionType in detectionResult.Entries)
                {
                    // Only aliases the writer reports as emitted are recorded in
                    // GeneratedUnionTypes, so a skipped entry is never treated as generated.
                    if (_typeAliasWriter.EmitTypeAlias(writer, unionType))
                    {
                        _components.GeneratedUnionTypes.Add(unionType.Name);
                    }
                }
            });
        }, out unionTypesFile);
        
        // After creating union types, register their members in the extraction mapping for circular reference resolution
        if (unionTypesFile != null)
        {
            foreach (var unionType in detectionResult.Entries)
            {
                // Entries with no description get no mapping, because ExtractionMapping is keyed
                // by the description. When two entries share one, the later one overwrites the
                // earlier.
                if (!string.IsNullOrEmpty(unionType.Source.FullReference))
                {
                    _components.ExtractionMapping[unionType.Source.FullReference] = (unionType.Name, unionTypesFile);
                    
                    // Also add explicit mapping for type references
                    var mappingInfo = new UnionTypeDescriptor(unionType.Name, unionTypesFile, unionType.Source);
                    // Keyed by the union name, so a later entry with the same name replaces the
                    // earlier descriptor.
                    _components.TypeMapping[unionType.Name] = mappingInfo;
                }
            }
        }

        _components.RegisterUnionTypeFile(unionTypesFile);
        
        return unionTypesFile;
    }

    /// <summary>
    /// Resolves the TypeScript type name of a parameter's element type.
    /// </summary>
    public string ResolveTypeName(ParameterDefinition parameter, Dictionary<string, object> placeholders)
    {
        // A null parameter, a missing element type or a null descriptor all resolve to "unknown".
        if (parameter?.ValueType != null)
        {
            var descriptor = _descriptorBuilder.BuildDescriptor(parameter.ValueType);
            if (descriptor != null)
            {
                return ResolveTypeName(descriptor, placeholders);
            }
        }

        return "unknown";
    }

    /// <summary>
    /// Resolves the TypeScript type name of a rule's condition type.
    /// </summary>
    public string ResolveTypeName(ValidationRule rule, Dictionary<string, object> placeholders)
    {
        if (rule?.Condition != null)
        {
            var descriptor = _descriptorBuilder.BuildDescriptor(rule.Condition);
            if (descriptor != null)
            {
                return ResolveTypeName(descriptor, placeholders);
            }
        }

        return "unknown";
    }

    /// <summary>
    /// References and CLR types are replaced by placeholder keys numbered by the dictionary's
    /// current size. For example, with two entries already present, the next key is "$ref2".
    /// Callers must pass the same dictionary while resolving one declaration, and must not remove
    /// entries, or keys could repeat and overwrite each other.
    /// </summary>
    private string ResolveTypeName(TypeDescriptor descriptor, Dictionary<string, object> placeholders)
    {
        switch (descriptor.Kind)
        {
            case ContentKind.Reference:
            {
                var key = string.Format("$ref{0}", placeholders.Count);
                placeholders[key] = descriptor.Descriptor;
                return key;
            }
            case ContentKind.ClrType:
            {
                var key = string.Format("$ref{0}", placeholders.Count);
                placeholders[key] = descriptor.ClrType;
                return key;
            }
            case ContentKind.Array:
            {
                if (descriptor.ElementType != null)
                {
                    var elementName = ResolveTypeName(descriptor.ElementType, placeholders);
                    return "Array<" + elementName + ">";
                }

                // This uses the "$unknown" prefix but the same counter. An element-less array with
                // one placeholder already present yields "Array<$unknown1>", which maps to object.
                var unknownKey = string.Format("$unknown{0}", placeholders.Count);
                placeholders[unknownKey] = typeof(object);
                return "Array<" + unknownKey + ">";
            }
            case ContentKind.Record:
            {
                if (descriptor.ValueType != null)
                {
                    var valueName = ResolveTypeName(descriptor.ValueType, placeholders);
                    return "Record<string, " + valueName + ">";
                }

                // A record without a value type gets no placeholder, unlike an array without an
                // element type.
                return "Record<string, unknown>";
            }
            case ContentKind.Named:
                return descriptor.Name;
            default:
                return "unknown";
        }
    }

    /// <summary>
    /// Type mapping entry describing a generated union type.
    /// </summary>
    private class UnionTypeDescriptor : IMetadataBag
    {
        public UnionTypeDescriptor(string typeName, IResolverSource customFile, PathEntry extractedType)
        {
            TypeName = typeName;
            CustomFile = customFile;
            ExtractedType = extractedType;
            // The same values are duplicated into Extensions, so that consumers reading only the
            // IMetadataBag can see them.
            Extensions = new Dictionary<string, object>
            {
                ["IsUnionType"] = true,
                ["ExtractedType"] = extractedType,
                ["CustomFile"] = customFile,
                ["TypeName"] = typeName
            };
        }

        public string TypeName { get; }

        public IResolverSource CustomFile { get; }

        public PathEntry ExtractedType { get; }

        public IDictionary<string, object> Extensions { get; set; }
    }
}
