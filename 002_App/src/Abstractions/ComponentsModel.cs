using System.Collections.Generic;
using App.Documents;
using App.Reflection.Proxies;

namespace Abstractions;

/// <summary>
/// State shared by the model generators of one run; the container hands the same instance to
/// each of them. Several names stand for one collection, so what one generator writes under one
/// name the others read under another.
/// </summary>
internal class ComponentsModel
{
    /// <summary>
    /// Generated declarations: keyed by schema description for models, enums and resolved
    /// wrappers, by union name for union types and by type name for aliases.
    /// </summary>
    public Dictionary<string, IMetadataBag> TypeDefinitions { get; } = new Dictionary<string, IMetadataBag>();

    public Dictionary<string, IMetadataBag> GeneratedTypes => TypeDefinitions;

    public Dictionary<string, IMetadataBag> SchemaReferences => TypeDefinitions;

    public Dictionary<string, IMetadataBag> TypeMetadata => TypeDefinitions;

    public Dictionary<string, IMetadataBag> EnumDefinitions => TypeDefinitions;

    public Dictionary<string, IMetadataBag> CircularReferences => TypeDefinitions;

    public Dictionary<string, IMetadataBag> TypeMapping => TypeDefinitions;

    public Dictionary<string, IMetadataBag> UnionTypeDefinitions => TypeDefinitions;

    public Dictionary<string, IMetadataBag> NamedTypes => TypeDefinitions;

    public Dictionary<string, IMetadataBag> NamedReferences => TypeDefinitions;

    public Dictionary<string, IMetadataBag> SchemaToSharedSchemaDefinition => TypeDefinitions;

    /// <summary>
    /// The type mappings of the run: each (OpenAPI type, format) pair is typed as its CLR type.
    /// </summary>
    public Dictionary<(string OpenApiType, string Format), System.Type> TypeMappings { get; set; } = new Dictionary<(string OpenApiType, string Format), System.Type>();

    /// <summary>
    /// Generic definitions of the parameter groups, keyed by the description of the group's
    /// parent schema.
    /// </summary>
    public Dictionary<string, Builders.Properties.SchemaDefinition> GroupDefinitions { get; } = new Dictionary<string, Builders.Properties.SchemaDefinition>();

    public Dictionary<string, Builders.Properties.SchemaDefinition> SchemaDefinitions => GroupDefinitions;

    public Dictionary<string, Builders.Properties.SchemaDefinition> PolymorphicTypes => GroupDefinitions;

    public Dictionary<string, Builders.Properties.SchemaDefinition> TypeSchemaDefinitionMap => GroupDefinitions;

    /// <summary>
    /// Union type names with the file that declares them, keyed by the union's schema
    /// description.
    /// </summary>
    public Dictionary<string, (string TypeName, IResolverSource File)> UnionTypes { get; } = new Dictionary<string, (string TypeName, IResolverSource File)>();

    public Dictionary<string, (string TypeName, IResolverSource File)> ExtractionMapping => UnionTypes;

    public Dictionary<string, (string TypeName, IResolverSource File)> SchemaToTypeSymbol => UnionTypes;

    /// <summary>
    /// Alias type names with the file that declares them, keyed by the alias schema's
    /// description.
    /// </summary>
    public Dictionary<string, (string TypeName, IResolverSource File)> AliasTypes { get; } = new Dictionary<string, (string TypeName, IResolverSource File)>();

    public Dictionary<string, (string TypeName, IResolverSource File)> AliasDefinitions => AliasTypes;

    public Dictionary<string, (string TypeName, IResolverSource File)> TypeToTypeSymbol => AliasTypes;

    public Dictionary<string, (string TypeName, IResolverSource File)> PolymorphicDerivatives => AliasTypes;

    /// <summary>
    /// Dictionary and primitive array type names with the file that declares them, keyed by
    /// schema description.
    /// </summary>
    public Dictionary<string, (string TypeName, IResolverSource File)> DictionaryTypes { get; } = new Dictionary<string, (string TypeName, IResolverSource File)>();

    public Dictionary<string, (string TypeName, IResolverSource File)> DictionaryDefinitions => DictionaryTypes;

    /// <summary>
    /// Schemas of the generated types, keyed by description.
    /// </summary>
    public Dictionary<string, PathEntry> SourceTypes { get; } = new Dictionary<string, PathEntry>();

    public Dictionary<string, PathEntry> Schemas => SourceTypes;

    public Dictionary<string, PathEntry> SchemasByName => SourceTypes;

    public Dictionary<string, PathEntry> DataTypeToSchemaReference => SourceTypes;

    /// <summary>
    /// Selectors of the generated interfaces, keyed by schema description; their properties are
    /// written once every type is known.
    /// </summary>
    public Dictionary<string, ExtractionSelector> Selections { get; } = new Dictionary<string, ExtractionSelector>();

    public Dictionary<string, ExtractionSelector> Selectors => Selections;

    /// <summary>
    /// Values extracted per schema; the type sanitizer resolves from this before it builds a value
    /// of its own.
    /// </summary>
    public Dictionary<PathEntry, ExtractedValue> ResolvedSchemas { get; } = new Dictionary<PathEntry, ExtractedValue>();

    public Dictionary<PathEntry, ExtractedValue> ExtractedValues => ResolvedSchemas;

    public List<ParameterGroupFinder.ParameterGroup> ParameterGroups { get; } = new List<ParameterGroupFinder.ParameterGroup>();

    public List<ParameterGroupFinder.ParameterGroup> SchemaIndex => ParameterGroups;

    public ParameterGroupFinder SchemaService { get; } = new ParameterGroupFinder();

    /// <summary>
    /// Every extracted schema handed to the union type generator.
    /// </summary>
    public List<PathEntry> AllSchemas { get; } = new List<PathEntry>();

    public List<PathEntry> SchemaRegistry => AllSchemas;

    /// <summary>
    /// Names of the union types that were actually emitted.
    /// </summary>
    public HashSet<string> ModelTypeNames { get; } = new HashSet<string>();

    public HashSet<string> ModelNames => ModelTypeNames;

    public HashSet<string> GeneratedUnionTypes => ModelTypeNames;

    public HashSet<string> AliasTypeNames { get; } = new HashSet<string>();

    public HashSet<string> AliasNames => AliasTypeNames;

    public HashSet<string> DictionaryTypeNames { get; } = new HashSet<string>();

    public HashSet<string> DictionaryNames => DictionaryTypeNames;

    /// <summary>
    /// The alias types file, or null when no alias was generated.
    /// </summary>
    public IResolverSource AliasTypesFile { get; private set; }

    /// <summary>
    /// The dictionary types file, or null when no dictionary type was generated.
    /// </summary>
    public IResolverSource DictionaryTypesFile { get; private set; }

    /// <summary>
    /// The union types file, or null when no union type was generated.
    /// </summary>
    public IResolverSource UnionTypesFile { get; private set; }

    public void SetAliasTypesFile(IResolverSource aliasTypesFile)
    {
        AliasTypesFile = aliasTypesFile;
    }

    public void SetDictionaryTypesFile(IResolverSource dictionaryTypesFile)
    {
        DictionaryTypesFile = dictionaryTypesFile;
    }

    public void RegisterUnionTypeFile(IResolverSource unionTypesFile)
    {
        UnionTypesFile = unionTypesFile;
    }

    /// <summary>
    /// Returns the shared value of the schema, creating it on first request.
    /// </summary>
    public ExtractedValue GetExtractedValue(PathEntry schema)
    {
        if (!ResolvedSchemas.TryGetValue(schema, out ExtractedValue value))
        {
            value = new ExtractedValue { Source = schema };
            ResolvedSchemas[schema] = value;
        }

        return value;
    }

    /// <summary>
    /// Queues the schema for resolution by name: the returned value is the one the type
    /// sanitizer will hand out for it.
    /// </summary>
    public ExtractedValue Enqueue(PathEntry schema)
    {
        return GetExtractedValue(schema);
    }
}
