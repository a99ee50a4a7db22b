/*
 * Writes array-typed model properties by choosing a TypeScript element type for the section's item
 * schema. WriteUnionSchema tries, in order, a known model reference, a registered union, a
 * registered alias, a dictionary type from the table, an inline dictionary, and a primitive. The
 * first match writes the property and returns. Union, alias and table-dictionary matches also
 * record the item FullReference in the matching used set. Without an item schema it falls back to
 * ItemTypeName, and it throws when that is empty too.
 */
using System;
using System.Collections.Generic;
using Abstractions;
using App.Documents;
using App.Reflection.Proxies;

namespace TypeScriptGeneration;

/// <summary>
/// Writes array-typed properties of TypeScript models.
/// </summary>
internal class ArrayPropertyWriter : IUnionSchemaWriter
{
    /// <summary>
    /// Builds the value-type text for an inline dictionary item; it is called with an empty
    /// Dictionary&lt;string, object&gt; as its second argument.
    /// </summary>
    private readonly Func<ParameterDefinition, Dictionary<string, object>, string> getDictionaryValueTypeExpression;
    /// <summary>
    /// Maps a primitive item schema to a CLR type; a null result skips the primitive branch.
    /// </summary>
    private readonly Func<PathEntry, Type> getPrimitiveType;
    /// <summary>
    /// Turns a bare ItemTypeName into TypeScript text, and is used only when the section has no
    /// item schema.
    /// </summary>
    private readonly Func<string, string> mapPrimitiveTypeName;
    /// <summary>
    /// Keyed by generated union name (Item1 of the unionTypes entry), not by FullReference; a hit
    /// supplies a metadata object for the placeholder instead of the name string.
    /// </summary>
    private readonly IReadOnlyDictionary<string, IMetadataBag> unionTypeReferences;
    /// <summary>
    /// Keyed the same way as unionTypeReferences, but for alias names.
    /// </summary>
    private readonly IReadOnlyDictionary<string, IMetadataBag> aliasTypeReferences;

    public ArrayPropertyWriter(
        Func<ParameterDefinition, Dictionary<string, object>, string> getDictionaryValueTypeExpression,
        Func<PathEntry, Type> getPrimitiveType,
        Func<string, string> mapPrimitiveTypeName,
        IReadOnlyDictionary<string, IMetadataBag> unionTypeReferences,
        IReadOnlyDictionary<string, IMetadataBag> aliasTypeReferences)
    {
        // Each dependency is checked here, so a missing delegate or table fails at construction
        // rather than partway through writing a model.
        this.getDictionaryValueTypeExpression = getDictionaryValueTypeExpression ?? throw new ArgumentNullException(nameof(getDictionaryValueTypeExpression));
        this.getPrimitiveType = getPrimitiveType ?? throw new ArgumentNullException(nameof(getPrimitiveType));
        this.mapPrimitiveTypeName = mapPrimitiveTypeName ?? throw new ArgumentNullException(nameof(mapPrimitiveTypeName));
        this.unionTypeReferences = unionTypeReferences ?? throw new ArgumentNullException(nameof(unionTypeReferences));
        this.aliasTypeReferences = aliasTypeReferences ?? throw new ArgumentNullException(nameof(aliasTypeReferences));
    }

    public bool IsUnionCandidate(Section section)
    {
        // Any array section qualifies, whatever its item kind; WriteUnionSchema decides the
        // element type.
        return section.IsArray;
    }

    public void WriteUnionSchema(
        IParameterRuleBuilder builder,
        string propertyName,
        Section section,
        IReadOnlyDictionary<string, IMetadataBag> typeReferences,
        IReadOnlyDictionary<string, (string, IResolverSource)> unionTypes,
        IReadOnlyDictionary<string, (string, IResolverSource)> aliasTypes,
        IDictionaryTypeTable dictionaryTypeTable,
        HashSet<string> usedUnionTypes,
        HashSet<string> usedAliasTypes,
        HashSet<string> usedDictionaryTypes)
    {
        var itemType = section.ItemType;
        if (itemType != null)
        {
            // Item type refers to a known model
            if (!string.IsNullOrEmpty(itemType.FullReference) && typeReferences.ContainsKey(itemType.FullReference))
            {
                var reference = typeReferences[itemType.FullReference];
                // section.IsNullable is passed on here; the union, alias and dictionary branches
                // below do not read it.
                TypeScriptTypeWriters.WriteArrayReferenceProperty(builder, propertyName, reference, section.IsNullable, false);
                return;
            }

            // Item type is a union type
            if (itemType.Info == SchemaKind.UnionType && !string.IsNullOrEmpty(itemType.FullReference) && unionTypes.ContainsKey(itemType.FullReference))
            {
                var unionType = unionTypes[itemType.FullReference];
                if (unionTypeReferences.ContainsKey(unionType.Item1))
                {
                    var unionReference = unionTypeReferences[unionType.Item1];
                    builder.AddTemplatedProperty(propertyName, "$unionType[]", expression => expression.SetPlaceholder("$unionType", unionReference));
                }
                else
                {
                    builder.AddTemplatedProperty(propertyName, "$unionType[]", expression => expression.SetPlaceholder("$unionType", unionType.Item1));
                }
                // Recorded by FullReference so the caller can emit imports only for unions that were
                // used.
                usedUnionTypes.Add(itemType.FullReference);
                return;
            }

            // Item type is an alias type
            if (itemType.Info == SchemaKind.Alias && !string.IsNullOrEmpty(itemType.FullReference) && aliasTypes.ContainsKey(itemType.FullReference))
            {
                var aliasType = aliasTypes[itemType.FullReference];
                if (aliasTypeReferences.ContainsKey(aliasType.Item1))
                {
                    var aliasReference = aliasTypeReferences[aliasType.Item1];
                    builder.AddTemplatedProperty(propertyName, "$aliasType[]", expression => expression.SetPlaceholder("$aliasType", aliasReference));
                }
                else
                {
                    builder.AddTemplatedProperty(propertyName, "$aliasType[]", expression => expression.SetPlaceholder("$aliasType", aliasType.Item1));
                }
                usedAliasTypes.Add(itemType.FullReference);
                return;
            }

            // Item type is a generated dictionary type
            if (itemType.Info == SchemaKind.Dictionary && !string.IsNullOrEmpty(itemType.FullReference) && dictionaryTypeTable.ContainsType(itemType.FullReference))
            {
                // ContainsType guards this call, so its bool result is ignored, and
                // dictionaryType.Item1 is the generated alias name.
                dictionaryTypeTable.TryGetType(itemType.FullReference, out var dictionaryType);
                builder.AddTemplatedProperty(propertyName, "$dictType[]", expression => expression.SetPlaceholder("$dictType", dictionaryType.Item1));
                usedDictionaryTypes.Add(itemType.FullReference);
                return;
            }

            // Item type is an inline dictionary
            if (itemType.Info == SchemaKind.Dictionary && itemType.DictionaryInfo != null)
            {
                // Reached only when the dictionary has no entry in the table, so the value type is
                // built inline; for example, a value expression of "number" yields "Record<string,
                // number>[]".
                var valueType = getDictionaryValueTypeExpression(itemType.DictionaryInfo, new Dictionary<string, object>());
                builder.AddNamedProperty("Record<string, " + valueType + ">[]", propertyName);
                return;
            }

            // Item type is a primitive type
            if (itemType.Info == SchemaKind.Primitive)
            {
                var primitiveType = getPrimitiveType(itemType);
                if (primitiveType != null)
                {
                    TypeScriptTypeWriters.WriteArrayTypeProperty(builder, propertyName, primitiveType, section.IsNullable, false);
                    return;
                }
            }
        }
        else
        {
            // With no item schema, ItemTypeName is the only hint: "dictionary" in any case gives
            // "Record<string, any>[]".
            if (!string.IsNullOrEmpty(section.ItemTypeName))
            {
                if (section.ItemTypeName.Equals("dictionary", StringComparison.OrdinalIgnoreCase))
                {
                    builder.AddNamedProperty("Record<string, any>[]", propertyName);
                    return;
                }

                // Any other name goes through mapPrimitiveTypeName and gets "[]" appended; for
                // example, a name mapped to "number" becomes "number[]". Nullability is not
                // checked on this path.
                var mappedTypeName = mapPrimitiveTypeName(section.ItemTypeName);
                builder.AddNamedProperty(mappedTypeName + "[]", propertyName);
                return;
            }

            // Throws instead of guessing a type when neither an item schema nor an ItemTypeName is
            // present.
            throw new InvalidOperationException("Array property '" + propertyName + "' has no item type information. This indicates incomplete type extraction from the OpenAPI schema.");
        }
    }
}
