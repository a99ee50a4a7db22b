/*
 * Turns named OpenAPI schemas into a linked graph of registry entries for code generation.
 * PrioritizedKindDeterminer picks each schema's kind by asking enum strategies in descending
 * priority. SchemaExtractionDispatcher uses that kind to send the schema to one extractor, then
 * checks that the registry holds the name. SchemaHydrator.Hydrate then walks every registry entry,
 * links member type names to their PathEntry objects and rewrites those names to the registry's
 * resolved form. After all entries are linked, it marks leaf types and assigns each entry a scope.
 * Primitive lookups are cached in a dictionary shared by all hydration calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using App.Documents;
using Codegen.Core;
using Microsoft.OpenApi.Models;
using IStartable = App.Documents.IStartable;

namespace App.OpenApi
{
    /// <summary>
    /// Maps a schema to a SchemaKind by asking each strategy in turn; the first strategy whose
    /// Matches returns true decides the kind.
    /// </summary>
    internal class PrioritizedKindDeterminer : ISchemaTypeMapper
    {
        private readonly List<IEnumStrategy> _strategies;

        public PrioritizedKindDeterminer(IEnumerable<IEnumStrategy> strategies)
        {
            // The list is sorted once, here. OrderByDescending is a stable sort, so strategies
            // with equal Priority keep the order in which they were supplied.
            _strategies = strategies.OrderByDescending(strategy => strategy.Priority).ToList();
        }

        /// <summary>
        /// Returns Unknown when no strategy matches, including when the strategy list is empty;
        /// SchemaExtractionDispatcher turns Unknown into an exception.
        /// </summary>
        public SchemaKind DetermineKind(OpenApiSchema schema)
        {
            foreach (IEnumStrategy strategy in _strategies)
            {
                if (strategy.Matches(schema))
                {
                    return strategy.GetKind(schema);
                }
            }
            return SchemaKind.Unknown;
        }
    }

    /// <summary>
    /// Links entries that are already registered: it mostly fills resolved-type fields and
    /// normalizes names in place, and it may register extra entries such as external placeholders,
    /// inline objects and nested arrays.
    /// </summary>
    internal class SchemaHydrator : IStartable
    {
        private readonly ISchemaRegistry _typeRegistry;
        private readonly ISchemaTypeMapper _typeKindDetermination;
        /// <summary>
        /// Maps a primitive name such as "string" to its registry entry. ResolveType refreshes it
        /// on every registry hit, and GetPrimitiveType reads from it first. It lives as long as the
        /// hydrator.
        /// </summary>
        private readonly Dictionary<string, PathEntry> _primitiveCache;
        private readonly IReferenceNamer _referenceNamer;

        public SchemaHydrator(ISchemaRegistry typeRegistry, ISchemaTypeMapper typeKindDetermination, IReferenceNamer referenceNamer)
        {
            _typeRegistry = typeRegistry ?? throw new ArgumentNullException(nameof(typeRegistry));
            _typeKindDetermination = typeKindDetermination ?? throw new ArgumentNullException(nameof(typeKindDetermination));
            _referenceNamer = referenceNamer ?? throw new ArgumentNullException(nameof(referenceNamer));
            _primitiveCache = new Dictionary<string, PathEntry>();
        }

        /// <summary>
        /// Hydrating every entry comes first because MarkLeafTypes compares the rewritten, resolved
        /// member names against registry keys. AssignScopes runs last and overwrites Scope on every
        /// entry in the dictionary.
        /// </summary>
        public void Hydrate()
        {
            Dictionary<string, PathEntry> types = _typeRegistry.All();
            foreach (KeyValuePair<string, PathEntry> entry in types)
            {
                HydrateType(entry.Value, types);
            }
            MarkLeafTypes(types);
            AssignScopes(types);
        }

        /// <summary>
        /// Primitive, Literal, Enum and External entries need no linking, so their handlers are
        /// empty. Any other kind, such as Unknown, throws NotSupportedException.
        /// </summary>
        private void HydrateType(PathEntry type, Dictionary<string, PathEntry> types)
        {
            switch (type.Info)
            {
                case SchemaKind.Primitive:
                    HydratePrimitive(type);
                    break;
                case SchemaKind.Literal:
                    HydrateLiteral(type);
                    break;
                case SchemaKind.Object:
                    HydrateObject(type, types);
                    break;
                case SchemaKind.Array:
                    HydrateArray(type, types);
                    break;
                case SchemaKind.Enum:
                    HydrateEnum(type);
                    break;
                case SchemaKind.Reference:
                    HydrateReference(type, types);
                    break;
                case SchemaKind.Union:
                    HydrateUnion(type, types);
                    break;
                case SchemaKind.External:
                    HydrateExternal(type);
                    break;
                case SchemaKind.Dictionary:
                    HydrateDictionary(type, types);
                    break;
                default:
                    throw new NotSupportedException("Type kind '" + type.Info + "' is not supported for hydration");
            }
        }

        private void HydratePrimitive(PathEntry type)
        {
        }

        /// <summary>
        /// Properties are filled in and bases merged before the loop, so inherited and freshly
        /// populated sections get their types resolved too. A property name that is neither
        /// primitive, registered nor an external reference makes ResolveType throw
        /// KeyNotFoundException, and that exception leaves Hydrate.
        /// </summary>
        private void HydrateObject(PathEntry type, Dictionary<string, PathEntry> types)
        {
            if (type.ObjectInfo == null)
            {
                throw new InvalidOperationException("Object type '" + type.Name + "' has null ObjectInfo");
            }
            // An object registered with no sections, such as an array item, gets its properties
            // filled from the source schema stored under its FullReference key. This only happens
            // when that source actually has properties.
            if (type.ObjectInfo.Sections.Count == 0)
            {
                // Lookup may return null; in that case, or when the source schema has no
                // properties, the object keeps zero sections.
                OpenApiSchema source = _typeRegistry.Lookup(type.FullReference);
                if (source != null && source.Properties != null && source.Properties.Count > 0)
                {
                    PopulateProperties(type, source);
                }
            }
            // Aliases holds base type names; merging copies their sections into this object, with
            // this object's own sections taking precedence.
            if (type.ObjectInfo.Aliases != null && type.ObjectInfo.Aliases.Count > 0)
            {
                MergeBaseProperties(type, types);
            }
            // The loop changes fields on existing Section instances and never adds or removes
            // keys, so enumerating Sections here is not disturbed.
            foreach (KeyValuePair<string, Section> entry in type.ObjectInfo.Sections)
            {
                string propertyName = entry.Key;
                Section property = entry.Value;
                // A Section is read three ways. IsArray marks an array whose item type is held
                // in ItemTypeName. IsDictionary marks a dictionary whose value type is held in
                // DictionaryValueTypeName.
                // Otherwise Name holds the property's own type.
                if (property.IsArray)
                {
                    if (string.IsNullOrEmpty(property.ItemTypeName))
                    {
                        // A missing item type defaults to "object". IsPrimitive counts "object" as
                        // primitive, so this name is never rewritten below.
                        property.ItemTypeName = "object";
                    }
                    // ItemType stays null when the item name is the "array" or "dictionary"
                    // placeholder, and then the rename step is skipped.
                    property.ItemType = ResolveType(property.ItemTypeName);
                    if (property.ItemType != null && !IsPrimitive(property.ItemTypeName))
                    {
                        try
                        {
                            // The try only guards Resolve: a KeyNotFoundException from it leaves
                            // the stored name unchanged, while one from ResolveType above is not
                            // caught here.
                            string resolvedName = _typeRegistry.Resolve(property.ItemTypeName);
                            if (resolvedName != property.ItemTypeName)
                            {
                                property.ItemTypeName = resolvedName;
                            }
                        }
                        catch (KeyNotFoundException)
                        {
                        }
                    }
                }
                else if (property.IsDictionary)
                {
                    // Unlike the array branch, a missing value type has no default and is an
                    // error.
                    if (string.IsNullOrEmpty(property.DictionaryValueTypeName))
                    {
                        throw new InvalidOperationException("Dictionary property in object type '" + type.Name + "' has null or empty DictionaryValueTypeName");
                    }
                    property.DictionaryValueType = ResolveType(property.DictionaryValueTypeName);
                    // Unlike the array branch, the rename is attempted even when
                    // DictionaryValueType came back null for a placeholder name.
                    if (!IsPrimitive(property.DictionaryValueTypeName))
                    {
                        try
                        {
                            string resolvedName = _typeRegistry.Resolve(property.DictionaryValueTypeName);
                            if (resolvedName != property.DictionaryValueTypeName)
                            {
                                property.DictionaryValueTypeName = resolvedName;
                            }
                        }
                        catch (KeyNotFoundException)
                        {
                        }
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(property.Name))
                    {
                        // Name is the field checked here, even though the message calls it
                        // TypeName.
                        throw new InvalidOperationException("Property '" + propertyName + "' in object type '" + type.Name + "' has null or empty TypeName");
                    }
                    property.ResolvedType = ResolveType(property.Name);
                    // ResolvedType is null for the "array" and "dictionary" placeholders, and those
                    // names are not rewritten.
                    if (property.ResolvedType != null && !IsPrimitive(property.Name))
                    {
                        try
                        {
                            string resolvedName = _typeRegistry.Resolve(property.Name);
                            if (resolvedName != property.Name)
                            {
                                property.Name = resolvedName;
                            }
                        }
                        catch (KeyNotFoundException)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The item entry goes into ArrayInfo.Condition. The name is then rewritten to the
        /// registry's form, so the lookup runs on the name as extracted.
        /// </summary>
        private void HydrateArray(PathEntry type, Dictionary<string, PathEntry> types)
        {
            if (type.ArrayInfo == null)
            {
                throw new InvalidOperationException("Array type '" + type.Name + "' has null ArrayInfo");
            }
            if (string.IsNullOrEmpty(type.ArrayInfo.ItemTypeName))
            {
                throw new InvalidOperationException("Array type '" + type.Name + "' has null or empty ItemTypeName");
            }
            // Null when the item name is "array" or "dictionary".
            type.ArrayInfo.Condition = ResolveType(type.ArrayInfo.ItemTypeName);
            if (!IsPrimitive(type.ArrayInfo.ItemTypeName))
            {
                try
                {
                    string resolvedName = _typeRegistry.Resolve(type.ArrayInfo.ItemTypeName);
                    if (resolvedName != type.ArrayInfo.ItemTypeName)
                    {
                        type.ArrayInfo.ItemTypeName = resolvedName;
                    }
                }
                catch (KeyNotFoundException)
                {
                }
            }
        }

        private void HydrateEnum(PathEntry type)
        {
        }

        /// <summary>
        /// TargetType is found using the original reference string. Only afterwards is
        /// ReferenceString replaced by the registry's resolved name.
        /// </summary>
        private void HydrateReference(PathEntry type, Dictionary<string, PathEntry> types)
        {
            if (type.ReferenceInfo == null)
            {
                throw new InvalidOperationException("Reference type '" + type.Name + "' has null ReferenceInfo");
            }
            if (string.IsNullOrEmpty(type.ReferenceInfo.ReferenceString))
            {
                throw new InvalidOperationException("Reference type '" + type.Name + "' has null or empty ReferenceString");
            }
            type.ReferenceInfo.TargetType = ResolveType(type.ReferenceInfo.ReferenceString);
            if (!IsPrimitive(type.ReferenceInfo.ReferenceString))
            {
                try
                {
                    string resolvedName = _typeRegistry.Resolve(type.ReferenceInfo.ReferenceString);
                    if (resolvedName != type.ReferenceInfo.ReferenceString)
                    {
                        type.ReferenceInfo.ReferenceString = resolvedName;
                    }
                }
                catch (KeyNotFoundException)
                {
                }
            }
        }

        /// <summary>
        /// Unlike the other kinds, a missing UnionInfo or an empty member list is skipped silently
        /// instead of throwing.
        /// </summary>
        private void HydrateUnion(PathEntry type, Dictionary<string, PathEntry> types)
        {
            if (type.UnionInfo == null)
            {
                return;
            }
            if (type.UnionInfo.TypeNames == null || type.UnionInfo.TypeNames.Count == 0)
            {
                return;
            }
            List<string> resolvedNames = new List<string>();
            // NamedTypes is replaced on each call, but MemberTypes is appended to, so it has to
            // exist already. TypeNames and MemberTypes stay aligned by index, while NamedTypes
            // omits empty names and can be shorter.
            type.UnionInfo.NamedTypes = new List<NamedTypeInfo>();
            for (int index = 0; index < type.UnionInfo.TypeNames.Count; index++)
            {
                string typeName = type.UnionInfo.TypeNames[index];
                if (string.IsNullOrEmpty(typeName))
                {
                    // An empty member name keeps its slot with a null member type, so the index
                    // alignment holds, but it gets no NamedTypes entry.
                    resolvedNames.Add(typeName);
                    type.UnionInfo.MemberTypes.Add(null);
                }
                else
                {
                    try
                    {
                        string resolvedName = typeName;
                        // Here the name is resolved through the registry before ResolveType,
                        // whereas the other kinds look up first and rename afterwards.
                        if (!IsPrimitive(typeName))
                        {
                            try
                            {
                                string registryName = _typeRegistry.Resolve(typeName);
                                if (registryName != typeName)
                                {
                                    resolvedName = registryName;
                                }
                            }
                            catch (KeyNotFoundException)
                            {
                            }
                        }
                        // If ResolveType throws KeyNotFoundException, the outer catch records the
                        // member with a null type instead of failing the whole union. For example,
                        // an unregistered "#/components/schemas/Pet" becomes Name
                        // "#/components/schemas/Pet", Description "Pet", Type null.
                        PathEntry resolvedType = ResolveType(resolvedName);
                        resolvedNames.Add(resolvedName);
                        type.UnionInfo.MemberTypes.Add(resolvedType);
                        type.UnionInfo.NamedTypes.Add(new NamedTypeInfo
                        {
                            Name = resolvedName,
                            Description = resolvedType?.Name ?? StripSchemaPrefix(resolvedName),
                            Type = resolvedType
                        });
                    }
                    catch (KeyNotFoundException)
                    {
                        resolvedNames.Add(typeName);
                        type.UnionInfo.MemberTypes.Add(null);
                        type.UnionInfo.NamedTypes.Add(new NamedTypeInfo
                        {
                            Name = typeName,
                            Description = StripSchemaPrefix(typeName),
                            Type = null
                        });
                    }
                }
            }
            // The rewritten list takes the place of TypeNames, so later passes, including
            // MarkLeafTypes, see the resolved names.
            type.UnionInfo.TypeNames = resolvedNames;
        }

        /// <summary>
        /// Only the "#/components/schemas/" form is stripped. For example,
        /// "#/components/schemas/Order" becomes "Order", while "components/schemas/Order", which
        /// DetermineScope does accept, is returned unchanged.
        /// </summary>
        private string StripSchemaPrefix(string reference)
        {
            if (string.IsNullOrEmpty(reference))
            {
                return reference;
            }
            if (reference.StartsWith("#/components/schemas/"))
            {
                return reference.Substring("#/components/schemas/".Length);
            }
            return reference;
        }

        private void HydrateExternal(PathEntry type)
        {
        }

        private void HydrateLiteral(PathEntry type)
        {
        }

        /// <summary>
        /// The key type is resolved only when named and is never rewritten. The value type is
        /// resolved and then renamed like other member types.
        /// </summary>
        private void HydrateDictionary(PathEntry type, Dictionary<string, PathEntry> types)
        {
            if (type.DictionaryInfo == null)
            {
                throw new InvalidOperationException("Dictionary type '" + type.Name + "' has null DictionaryInfo");
            }
            if (!string.IsNullOrEmpty(type.DictionaryInfo.KeyTypeName))
            {
                type.DictionaryInfo.KeyType = ResolveType(type.DictionaryInfo.KeyTypeName);
            }
            if (!string.IsNullOrEmpty(type.DictionaryInfo.ValueTypeName))
            {
                type.DictionaryInfo.ValueType = ResolveType(type.DictionaryInfo.ValueTypeName);
                if (!IsPrimitive(type.DictionaryInfo.ValueTypeName))
                {
                    try
                    {
                        string resolvedName = _typeRegistry.Resolve(type.DictionaryInfo.ValueTypeName);
                        if (resolvedName != type.DictionaryInfo.ValueTypeName)
                        {
                            type.DictionaryInfo.ValueTypeName = resolvedName;
                        }
                    }
                    catch (KeyNotFoundException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Checks run in this order. The "array" and "dictionary" placeholders return null.
        /// Primitives come from the registry if present, or else from the cache or
        /// GetPrimitiveType. Other names come from Find; when Find throws KeyNotFoundException, an
        /// external file reference gets a new placeholder entry, and any other name rethrows.
        /// </summary>
        private PathEntry ResolveType(string typeName)
        {
            if (typeName == "array" || typeName == "dictionary")
            {
                return null;
            }
            if (IsPrimitive(typeName))
            {
                try
                {
                    // For primitives, Find may return null or throw; both cases fall through to
                    // GetPrimitiveType.
                    PathEntry registered = _typeRegistry.Find(typeName);
                    if (registered != null)
                    {
                        _primitiveCache[typeName] = registered;
                        return registered;
                    }
                }
                catch (KeyNotFoundException)
                {
                }
                return GetPrimitiveType(typeName);
            }
            try
            {
                return _typeRegistry.Find(typeName);
            }
            catch (KeyNotFoundException)
            {
                if (IsExternalReference(typeName))
                {
                    PathEntry external = CreateExternalType(typeName);
                    // The new external type is registered, so later lookups of the same reference
                    // find it instead of building another one.
                    _typeRegistry.Register(typeName, external);
                    return external;
                }
                // A bare throw rethrows the KeyNotFoundException with its original stack trace,
                // for the caller to handle or let escape.
                throw;
            }
        }

        private bool IsPrimitive(string typeName)
        {
            // An exact, case-sensitive match on six names. "object" and "null" count as primitive,
            // while "array" and "dictionary" do not.
            return typeName == "string" || typeName == "integer" || typeName == "number" || typeName == "boolean" || typeName == "object" || typeName == "null";
        }

        /// <summary>
        /// True only for references into another .json, .yaml or .yml file. For example,
        /// "common.yaml#/components/schemas/Address" qualifies, while the local
        /// "#/components/schemas/Address" does not. The extension match is case-sensitive.
        /// </summary>
        private bool IsExternalReference(string reference)
        {
            if (string.IsNullOrEmpty(reference))
            {
                return false;
            }
            return !reference.StartsWith("#/") && (reference.Contains(".json#") || reference.Contains(".yaml#") || reference.Contains(".yml#"));
        }

        private PathEntry CreateExternalType(string reference)
        {
            // The placeholder is flagged as used and given Inline scope. AssignScopes may replace
            // that scope if the entry appears in the dictionary being hydrated.
            return new PathEntry
            {
                Name = GetExternalTypeName(reference),
                FullReference = reference,
                Info = SchemaKind.External,
                FreeFormInfo = new TreeNode
                {
                    FreeFormKind = ServiceKind.Unknown,
                    Description = "External type from '" + reference + "' (file not available)",
                    UseDirectValue = true,
                    IsNullable = false
                },
                Scope = HttpMethodKind.Inline,
                IsUsed = true
            };
        }

        /// <summary>
        /// Takes the last non-empty segment after '#'. For example,
        /// "common.yaml#/components/schemas/Address" splits into "", "components", "schemas" and
        /// "Address", giving "Address". If '#' is missing or last, or the fragment holds only
        /// slashes, the file name plus "ExternalType" is used, and "UnknownExternalType" when that
        /// file name is empty.
        /// </summary>
        private string GetExternalTypeName(string reference)
        {
            int hashIndex = reference.IndexOf('#');
            if (hashIndex >= 0 && hashIndex < reference.Length - 1)
            {
                string[] segments = reference.Substring(hashIndex + 1).Split('/');
                for (int index = segments.Length - 1; index >= 0; index--)
                {
                    if (!string.IsNullOrEmpty(segments[index]))
                    {
                        return segments[index];
                    }
                }
            }
            string fileName = Path.GetFileNameWithoutExtension(reference);
            if (!string.IsNullOrEmpty(fileName))
            {
                return fileName + "ExternalType";
            }
            return "UnknownExternalType";
        }

        private PathEntry GetPrimitiveType(string typeName)
        {
            // The cache is read before the registry, so once a primitive is cached, its entry is
            // returned without another registry lookup.
            if (_primitiveCache.TryGetValue(typeName, out PathEntry cached))
            {
                return cached;
            }
            try
            {
                PathEntry registered = _typeRegistry.Find(typeName);
                _primitiveCache[typeName] = registered;
                return registered;
            }
            catch (KeyNotFoundException)
            {
                // Unlike ResolveType, a missing primitive is reported as
                // InvalidOperationException, not KeyNotFoundException.
                throw new InvalidOperationException("Primitive type '" + typeName + "' not found in registry. All primitive types should be registered during Phase 1 discovery.");
            }
        }

        private void MarkLeafTypes(Dictionary<string, PathEntry> types)
        {
            // The key set is copied once, so every membership test in this pass sees the same set
            // of names.
            HashSet<string> registeredNames = new HashSet<string>(types.Keys);
            foreach (KeyValuePair<string, PathEntry> entry in types)
            {
                PathEntry type = entry.Value;
                type.IsLeaf = IsLeafType(type, registeredNames);
            }
        }

        /// <summary>
        /// A type is a leaf when none of the member names it checks is a registered, non-primitive
        /// type. Dictionary and any other kind fall to the default and are never leaves.
        /// </summary>
        private bool IsLeafType(PathEntry type, HashSet<string> registeredNames)
        {
            switch (type.Info)
            {
                case SchemaKind.Primitive:
                case SchemaKind.Enum:
                case SchemaKind.External:
                    return true;
                case SchemaKind.Literal:
                    return true;
                case SchemaKind.Object:
                    // An object with no Sections dictionary has no members and counts as a leaf.
                    if (type.ObjectInfo?.Sections == null)
                    {
                        return true;
                    }
                    foreach (Section property in type.ObjectInfo.Sections.Values)
                    {
                        // Only Name is checked here. An array item type in ItemTypeName or a
                        // dictionary value type in DictionaryValueTypeName does not stop an object from being a leaf.
                        if (IsRegisteredType(property.Name, registeredNames))
                        {
                            return false;
                        }
                    }
                    return true;
                case SchemaKind.Array:
                    // A missing ArrayInfo or item name gives IsRegisteredType false, so the array
                    // counts as a leaf.
                    return !IsRegisteredType(type.ArrayInfo?.ItemTypeName, registeredNames);
                case SchemaKind.Reference:
                    return !IsRegisteredType(type.ReferenceInfo?.ReferenceString, registeredNames);
                case SchemaKind.Union:
                    if (type.UnionInfo?.TypeNames == null)
                    {
                        return true;
                    }
                    foreach (string memberName in type.UnionInfo.TypeNames)
                    {
                        if (IsRegisteredType(memberName, registeredNames))
                        {
                            return false;
                        }
                    }
                    return true;
                default:
                    return false;
            }
        }

        private bool IsRegisteredType(string typeName, HashSet<string> registeredNames)
        {
            // Empty names and primitives never count as registered, so a member that is primitive,
            // or of type "object", does not block leaf status.
            if (string.IsNullOrEmpty(typeName))
            {
                return false;
            }
            if (IsPrimitive(typeName))
            {
                return false;
            }
            return registeredNames.Contains(typeName);
        }

        private void AssignScopes(Dictionary<string, PathEntry> types)
        {
            foreach (KeyValuePair<string, PathEntry> entry in types)
            {
                PathEntry type = entry.Value;
                type.Scope = DetermineScope(type, entry.Key);
            }
        }

        /// <summary>
        /// Own sections always win, because an inherited section is added only under a key the
        /// object does not have yet. Inherited sections are copied into new Section instances, so
        /// the base's sections are not shared. The resolved-type fields are not copied;
        /// HydrateObject's loop fills them afterwards.
        /// </summary>
        private void MergeBaseProperties(PathEntry type, Dictionary<string, PathEntry> types)
        {
            if (type.ObjectInfo == null || type.ObjectInfo.Aliases == null)
            {
                return;
            }
            foreach (string baseName in type.ObjectInfo.Aliases)
            {
                // A base name missing from the dictionary, a base that is not an object, or one
                // with no ObjectInfo is skipped without an error.
                if (types.TryGetValue(baseName, out PathEntry baseType) && baseType.Info == SchemaKind.Object && baseType.ObjectInfo != null)
                {
                    foreach (KeyValuePair<string, Section> inherited in baseType.ObjectInfo.Sections)
                    {
                        if (!type.ObjectInfo.Sections.ContainsKey(inherited.Key))
                        {
                            type.ObjectInfo.Sections[inherited.Key] = new Section
                            {
                                Name = inherited.Value.Name,
                                IsRequired = inherited.Value.IsRequired,
                                IsNullable = inherited.Value.IsNullable,
                                IsArray = inherited.Value.IsArray,
                                ItemTypeName = inherited.Value.ItemTypeName,
                                IsDictionary = inherited.Value.IsDictionary,
                                DictionaryValueTypeName = inherited.Value.DictionaryValueTypeName,
                                DefaultValue = inherited.Value.DefaultValue,
                                Description = inherited.Value.Description,
                                Format = inherited.Value.Format,
                                IsExpandable = inherited.Value.IsExpandable
                            };
                        }
                    }
                    if (baseType.ObjectInfo.Keys != null)
                    {
                        // Required names from the base are appended only if absent, so existing
                        // order is kept and no duplicates appear.
                        foreach (string requiredName in baseType.ObjectInfo.Keys)
                        {
                            if (!type.ObjectInfo.Keys.Contains(requiredName))
                            {
                                type.ObjectInfo.Keys.Add(requiredName);
                            }
                        }
                    }
                    if (baseType.ObjectInfo.Aliases != null && baseType.ObjectInfo.Aliases.Count > 0)
                    {
                        // The base is first merged with its own bases. A second copy pass then
                        // brings in the grandparent sections that the first pass could not see.
                        MergeBaseProperties(baseType, types);
                        foreach (KeyValuePair<string, Section> inherited in baseType.ObjectInfo.Sections)
                        {
                            if (!type.ObjectInfo.Sections.ContainsKey(inherited.Key))
                            {
                                type.ObjectInfo.Sections[inherited.Key] = new Section
                                {
                                    Name = inherited.Value.Name,
                                    IsRequired = inherited.Value.IsRequired,
                                    IsNullable = inherited.Value.IsNullable,
                                    IsArray = inherited.Value.IsArray,
                                    ItemTypeName = inherited.Value.ItemTypeName,
                                    IsDictionary = inherited.Value.IsDictionary,
                                    DictionaryValueTypeName = inherited.Value.DictionaryValueTypeName,
                                    DefaultValue = inherited.Value.DefaultValue,
                                    Description = inherited.Value.Description,
                                    Format = inherited.Value.Format,
                                    IsExpandable = inherited.Value.IsExpandable
                                };
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scope is checked in this order: built-in primitives first, then a registry key in
        /// components form, then a FullReference in components form. Both "#/components/schemas/" and
        /// "components/schemas/" qualify. Anything else is inline.
        /// </summary>
        private HttpMethodKind DetermineScope(PathEntry type, string key)
        {
            // Example: key "#/components/schemas/Pet" gives Component; key "Pet" with
            // FullReference "components/schemas/Pet" also gives Component; an
            // "InlinePropertyObject_..." key with a matching FullReference gives Inline.
            if (type.Info == SchemaKind.Primitive || IsPrimitive(key))
            {
                return HttpMethodKind.BuiltIn;
            }
            if (key != null)
            {
                if (key.StartsWith("#/components/schemas/") || key.StartsWith("components/schemas/"))
                {
                    return HttpMethodKind.Component;
                }
            }
            if (!string.IsNullOrEmpty(type.FullReference))
            {
                if (type.FullReference.StartsWith("#/components/schemas/") || type.FullReference.StartsWith("components/schemas/"))
                {
                    return HttpMethodKind.Component;
                }
            }
            return HttpMethodKind.Inline;
        }

        /// <summary>
        /// Each source property becomes a Section; an existing section under the same key is
        /// overwritten. A property is a dictionary only when its type is "object" and it has
        /// additionalProperties.
        /// </summary>
        private void PopulateProperties(PathEntry type, OpenApiSchema schema)
        {
            if (schema.Properties == null || schema.Properties.Count == 0)
            {
                return;
            }
            foreach (KeyValuePair<string, OpenApiSchema> entry in schema.Properties)
            {
                Section property = new Section
                {
                    Name = GetTypeName(entry.Value),
                    IsRequired = schema.Required?.Contains(entry.Key) ?? false,
                    IsNullable = entry.Value.Nullable,
                    Description = entry.Value.Description,
                    IsArray = entry.Value.Type == "array",
                    IsDictionary = entry.Value.Type == "object" && entry.Value.AdditionalProperties != null
                };
                if (property.IsArray && entry.Value.Items != null)
                {
                    if (entry.Value.Items.Type == "array")
                    {
                        // For example, object "Order" with array-of-arrays property "matrix" gets
                        // the item type "Order_matrix_NestedArray". CreateArrayType runs first,
                        // and its result is discarded if that name is already registered.
                        string nestedName = type.Name + "_" + entry.Key + "_NestedArray";
                        PathEntry nestedArray = CreateArrayType(nestedName, entry.Value.Items);
                        try
                        {
                            _typeRegistry.Find(nestedName);
                        }
                        catch (KeyNotFoundException)
                        {
                            _typeRegistry.Register(nestedName, nestedArray, entry.Value.Items);
                        }
                        property.ItemTypeName = nestedName;
                    }
                    else
                    {
                        // For a property with no Items schema, ItemTypeName stays empty here and
                        // HydrateObject defaults it to "object".
                        property.ItemTypeName = GetTypeName(entry.Value.Items);
                    }
                }
                if (property.IsDictionary && entry.Value.AdditionalProperties != null)
                {
                    property.DictionaryValueTypeName = GetTypeName(entry.Value.AdditionalProperties);
                }
                type.ObjectInfo.Sections[entry.Key] = property;
            }
            // The required list is replaced, not merged, and an empty list stands for no
            // requirements.
            type.ObjectInfo.Keys = schema.Required?.ToList() ?? new List<string>();
        }

        /// <summary>
        /// Recurses for each further level of nesting and adds "_Inner" at every level. For
        /// example, [[[integer]]] under "Order_matrix_NestedArray" registers
        /// "Order_matrix_NestedArray_Inner", whose item type is the integer's type name. The
        /// registry key and FullReference are the raw name, while Name passes through
        /// NameHelper.ToTypeName.
        /// </summary>
        private PathEntry CreateArrayType(string name, OpenApiSchema schema)
        {
            string itemTypeName;
            if (schema.Items?.Type == "array")
            {
                string innerName = name + "_Inner";
                PathEntry innerArray = CreateArrayType(innerName, schema.Items);
                try
                {
                    _typeRegistry.Find(innerName);
                }
                catch (KeyNotFoundException)
                {
                    _typeRegistry.Register(innerName, innerArray, schema.Items);
                }
                itemTypeName = innerName;
            }
            else
            {
                itemTypeName = GetTypeName(schema.Items);
            }
            return new PathEntry
            {
                Name = NameHelper.ToTypeName(name),
                FullReference = name,
                Info = SchemaKind.Array,
                ArrayInfo = new ValidationRule
                {
                    ItemTypeName = itemTypeName,
                    IsNullable = schema.Nullable,
                    MinItems = schema.MinItems,
                    MaxItems = schema.MaxItems,
                    UniqueItems = schema.UniqueItems
                }
            };
        }

        /// <summary>
        /// A reference wins over Type. It uses ReferenceV3 when set, or else builds
        /// "#/components/schemas/" plus the reference Id. A schema with no Type at all is "object",
        /// even if it has properties.
        /// </summary>
        private string GetTypeName(OpenApiSchema schema)
        {
            if (schema.Reference != null)
            {
                return schema.Reference.ReferenceV3 ?? "#/components/schemas/" + schema.Reference.Id;
            }
            if (!string.IsNullOrEmpty(schema.Type))
            {
                switch (schema.Type)
                {
                    case "string":
                    case "integer":
                    case "number":
                        // Formats are typed as in model properties: dates become Date, and a type
                        // mapping names its target.
                        return _referenceNamer.MapSchemaType(schema.Type, schema.Format);
                    case "boolean":
                        return "boolean";
                    case "array":
                        return "array";
                    case "object":
                        if (schema.AdditionalProperties != null)
                        {
                            return "dictionary";
                        }
                        break;
                    default:
                        // Types outside the handled set, such as "null", are returned unchanged.
                        return schema.Type;
                }
                if (schema.Properties != null && schema.Properties.Count > 0)
                {
                    // Each call uses a fresh GUID in "N" format (32 hex digits, no hyphens), so
                    // two identical inline schemas become two separate registered entries.
                    string inlineName = "InlinePropertyObject_" + Guid.NewGuid().ToString("N");
                    RegisterInlineObject(inlineName, schema);
                    return inlineName;
                }
                // An object schema with neither properties nor additionalProperties is a
                // free-form object and is treated as a generic "object".
                return "object";
            }
            return "object";
        }

        /// <summary>
        /// The entry is registered with no sections and with FullReference equal to its registry
        /// key. HydrateObject handles exactly that case by looking up the stored schema and filling
        /// the properties then.
        /// </summary>
        private void RegisterInlineObject(string name, OpenApiSchema schema)
        {
            PathEntry inlineObject = new PathEntry
            {
                Name = NameHelper.ToTypeName(name),
                FullReference = name,
                Info = SchemaKind.Object,
                ObjectInfo = new Document
                {
                    Sections = new Dictionary<string, Section>(),
                    Keys = new List<string>(),
                    AdditionalPropertiesAllowed = false
                }
            };
            _typeRegistry.Register(name, inlineObject, schema);
        }
    }

    /// <summary>
    /// Sends each named schema to the extractor for its kind, as chosen by the type mapper, and
    /// then checks that the extractor registered it.
    /// </summary>
    internal class SchemaExtractionDispatcher : ISchemaWriter
    {
        private readonly ISchemaTypeMapper _typeMapper;
        private readonly ISchemaAdder _primitiveExtractor;
        private readonly ISchemaAttributor _objectExtractor;
        private readonly ISchemaAliasWriter _arrayExtractor;
        private readonly ISchemaCollector _unionExtractor;
        private readonly SimpleExtractor _enumExtractor;
        private readonly IReferenceHandler _referenceExtractor;
        private readonly ISchemaValidator _externalExtractor;
        private readonly ISchemaExporter _dictionaryExtractor;
        private readonly ISchemaRegistry _registry;

        public SchemaExtractionDispatcher(ISchemaTypeMapper typeMapper, ISchemaAdder primitiveExtractor, ISchemaAttributor objectExtractor, ISchemaAliasWriter arrayExtractor, ISchemaCollector unionExtractor, SimpleExtractor enumExtractor, IReferenceHandler referenceExtractor, ISchemaValidator externalExtractor, ISchemaExporter dictionaryExtractor, ISchemaRegistry registry)
        {
            _typeMapper = typeMapper;
            _primitiveExtractor = primitiveExtractor;
            _objectExtractor = objectExtractor;
            _arrayExtractor = arrayExtractor;
            _unionExtractor = unionExtractor;
            _enumExtractor = enumExtractor;
            _referenceExtractor = referenceExtractor;
            _externalExtractor = externalExtractor;
            _dictionaryExtractor = dictionaryExtractor;
            _registry = registry;
        }

        /// <summary>
        /// Primitive and Literal share one extractor. After extraction the registry must hold
        /// exactly the given name; if Find throws KeyNotFoundException, the extraction is reported
        /// as failed with InvalidOperationException.
        /// </summary>
        public void DispatchExtraction(string name, OpenApiSchema schema)
        {
            SchemaKind kind = _typeMapper.DetermineKind(schema);
            switch (kind)
            {
                case SchemaKind.Reference:
                    _referenceExtractor.RegisterReference(name, schema);
                    break;
                case SchemaKind.Array:
                    _arrayExtractor.ProcessArraySchema(name, schema);
                    break;
                case SchemaKind.Union:
                    _unionExtractor.EmitSchema(name, schema);
                    break;
                case SchemaKind.Enum:
                    _enumExtractor.AssignSchema(name, schema);
                    break;
                case SchemaKind.Primitive:
                case SchemaKind.Literal:
                    _primitiveExtractor.Map(name, schema);
                    break;
                case SchemaKind.Dictionary:
                    _dictionaryExtractor.Handle(name, schema);
                    break;
                case SchemaKind.Object:
                    _objectExtractor.ProcessSchema(name, schema);
                    break;
                case SchemaKind.External:
                    _externalExtractor.Handle(name, schema);
                    break;
                case SchemaKind.Unknown:
                    // Unknown is reported separately from other unhandled kinds so the message
                    // says no strategy matched the schema.
                    throw new InvalidOperationException("Schema '" + name + "' has unknown type kind - cannot determine extractor");
                default:
                    throw new InvalidOperationException("Schema '" + name + "' has unsupported type kind: " + kind.ToString());
            }
            try
            {
                _registry.Find(name);
            }
            catch (KeyNotFoundException)
            {
                throw new InvalidOperationException("Schema '" + name + "' with type kind '" + kind.ToString() + "' was not properly extracted");
            }
        }
    }
}
