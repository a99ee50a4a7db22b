/*
 * Turns the member types of a union or composed schema into a list of TypeScript type argument
 * strings. When a member resolves to a known type object, the list gets a "$refN" key and the
 * placeholders dictionary maps that key to the object, for binding later. The object is a metadata
 * bag from the components' schema references or type definitions, or a CLR Type for primitives.
 * Names that cannot be resolved are written as literal text. Member types take precedence over
 * named types, and in the named-type path an unregistered name that is neither a primitive nor a
 * browser type throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Abstractions;
using App.Documents;
using App.Reflection.Proxies;
using INameFormatter = Abstractions.INameFormatter;

namespace TypeScriptGeneration;

/// <summary>
/// Resolves the member types of union and composed schemas into TypeScript type arguments
/// </summary>
internal class TypeArgumentResolver : IDocumentFormatter
{
    /// <summary>
    /// These names are added as bare text instead of placeholders, and in the named-type path they
    /// are spared the not-registered exception.
    /// </summary>
    private static readonly string[] BrowserTypes = { "File", "Blob", "ArrayBuffer", "FormData" };

    /// <summary>
    /// SchemaReferences is looked up by reference strings such as "#/components/schemas/Pet", and
    /// TypeDefinitions by type name.
    /// </summary>
    private ComponentsModel _components;
    private INameFormatter _nameFormatter;

    public TypeArgumentResolver(ComponentsModel components, INameFormatter nameFormatter)
    {
        _components = components;
        _nameFormatter = nameFormatter;
    }

    /// <summary>
    /// Appends the member types of the schema to the argument list, registering placeholders for resolved types
    /// </summary>
    public void AppendTypeArguments(PathEntry schema, List<string> arguments, Dictionary<string, object> placeholders)
    {
        // NamedTypes are read only when MemberTypes is null or empty.
        if (schema.UnionInfo?.MemberTypes != null && schema.UnionInfo.MemberTypes.Any())
        {
            foreach (var member in schema.UnionInfo.MemberTypes)
            {
                // A null member adds neither an argument nor a placeholder.
                if (member == null)
                    continue;

                if (member.Info == SchemaKind.Primitive)
                {
                    // An unknown primitive name falls back to object, so the argument is still a
                    // placeholder.
                    AddPlaceholder(arguments, placeholders, MapPrimitive(member.Name, typeof(object)));
                }
                else if (member.Info == SchemaKind.Array && member.ArrayInfo != null)
                {
                    AppendArrayArgument(member.ArrayInfo.Condition, arguments, placeholders);
                }
                else if (!string.IsNullOrEmpty(member.FullReference) && _components.SchemaReferences.ContainsKey(member.FullReference))
                {
                    AddPlaceholder(arguments, placeholders, _components.SchemaReferences[member.FullReference]);
                }
                else if (!string.IsNullOrEmpty(member.Name) || !string.IsNullOrEmpty(member.FullReference))
                {
                    // The member has a name or a reference that is not a direct key, so
                    // AppendNamedArgument runs its wider search.
                    AppendNamedArgument(member, arguments, placeholders);
                }
                else
                {
                    // A member with no name and no reference becomes a placeholder for object.
                    AddPlaceholder(arguments, placeholders, typeof(object));
                }
            }
        }
        else if (schema.UnionInfo?.NamedTypes != null)
        {
            foreach (var namedType in schema.UnionInfo.NamedTypes)
            {
                // Entries with an empty Description are skipped. Name is tried first as a full
                // key, then Description under the "#/components/schemas/" prefix.
                if (string.IsNullOrEmpty(namedType.Description))
                    continue;

                IMetadataBag? registeredType = null;
                if (!string.IsNullOrEmpty(namedType.Name) && _components.SchemaReferences.ContainsKey(namedType.Name))
                {
                    registeredType = _components.SchemaReferences[namedType.Name];
                }
                else if (_components.SchemaReferences.ContainsKey("#/components/schemas/" + namedType.Description))
                {
                    registeredType = _components.SchemaReferences["#/components/schemas/" + namedType.Description];
                }

                if (registeredType != null)
                {
                    AddPlaceholder(arguments, placeholders, registeredType);
                    continue;
                }

                // A null fallback lets non-primitive names go on to the browser check; for example
                // "integer" gives typeof(int).
                var primitiveType = MapPrimitive(namedType.Description, null);
                if (primitiveType != null)
                {
                    AddPlaceholder(arguments, placeholders, primitiveType);
                }
                else if (BrowserTypes.Contains(namedType.Description))
                {
                    arguments.Add(namedType.Description);
                }
                else
                {
                    // Throwing leaves any arguments and placeholders already added in both
                    // collections.
                    throw new InvalidOperationException("Type '" + namedType.Description + "' (FullReference: '" + namedType.Name + "') is not registered. This will cause missing imports. Ensure all types are properly registered before generating union types.");
                }
            }
        }
    }

    /// <summary>
    /// Appends an array member as Array&lt;T&gt; with its item type resolved where possible
    /// </summary>
    private void AppendArrayArgument(PathEntry? itemType, List<string> arguments, Dictionary<string, object> placeholders)
    {
        // A missing item type gives "Array<$unknownN>" mapped to object.
        if (itemType == null)
        {
            AddUnknownArrayPlaceholder(arguments, placeholders);
            return;
        }

        IMetadataBag? resolvedType = null;
        // Lookup order is the item's full reference, then a primitive mapping, then its name with
        // and without the components prefix.
        if (!string.IsNullOrEmpty(itemType.FullReference) && _components.SchemaReferences.ContainsKey(itemType.FullReference))
        {
            resolvedType = _components.SchemaReferences[itemType.FullReference];
        }
        else
        {
            if (itemType.Info == SchemaKind.Primitive)
            {
                // The return skips the later branches; for example "string" adds "Array<$ref0>"
                // with typeof(string) when no placeholders exist yet.
                AddArrayPlaceholder(arguments, placeholders, MapPrimitive(itemType.Name, typeof(object)));
                return;
            }

            if (!string.IsNullOrEmpty(itemType.Name))
            {
                foreach (var candidate in new[] { "#/components/schemas/" + itemType.Name, itemType.Name })
                {
                    if (_components.SchemaReferences.ContainsKey(candidate))
                    {
                        resolvedType = _components.SchemaReferences[candidate];
                        break;
                    }
                }
            }
        }

        if (resolvedType != null)
        {
            AddArrayPlaceholder(arguments, placeholders, resolvedType);
        }
        else if (itemType.ArrayInfo != null && itemType.ArrayInfo.Condition != null)
        {
            // A nested array item is not resolved further and becomes an unknown array.
            AddUnknownArrayPlaceholder(arguments, placeholders);
        }
        else if (!string.IsNullOrEmpty(itemType.Name) && itemType.Name != "InlineMemberArray")
        {
            // An unresolved name is written literally, except "InlineMemberArray", which falls
            // through to the unknown placeholder.
            arguments.Add("Array<" + itemType.Name + ">");
        }
        else
        {
            AddUnknownArrayPlaceholder(arguments, placeholders);
        }
    }

    /// <summary>
    /// Appends a named or referenced member, searching the generated types and the registered schemas
    /// </summary>
    private void AppendNamedArgument(PathEntry member, List<string> arguments, Dictionary<string, object> placeholders)
    {
        IMetadataBag? matchedType = null;
        if (!string.IsNullOrEmpty(member.FullReference))
        {
            // The first type definition whose "ExtractedType" extension is a PathEntry with the
            // same FullReference wins, in the dictionary's enumeration order.
            foreach (var entry in _components.TypeDefinitions)
            {
                var candidate = entry.Value;
                if (candidate != null && entry.Value.Extensions != null && entry.Value.Extensions.TryGetValue("ExtractedType", out var extracted))
                {
                    if (extracted is PathEntry extractedEntry && extractedEntry.FullReference == member.FullReference)
                    {
                        matchedType = candidate;
                        break;
                    }
                }
            }
        }

        if (matchedType != null)
        {
            AddPlaceholder(arguments, placeholders, matchedType);
            return;
        }

        var formattedName = !string.IsNullOrEmpty(member.Name) ? _nameFormatter.FormatTagName(member.Name) : null;
        IMetadataBag? resolvedType = null;
        if (!string.IsNullOrEmpty(member.FullReference) && _components.SchemaReferences.ContainsKey(member.FullReference))
        {
            resolvedType = _components.SchemaReferences[member.FullReference];
        }

        if (resolvedType == null && !string.IsNullOrEmpty(member.Name))
        {
            // Where drops a null formattedName, so ContainsKey is never called with it.
            var candidates = new[] { "#/components/schemas/" + member.Name, member.Name, formattedName }
                .Where(candidate => !string.IsNullOrEmpty(candidate));
            foreach (var candidate in candidates)
            {
                if (_components.SchemaReferences.ContainsKey(candidate))
                {
                    resolvedType = _components.SchemaReferences[candidate];
                    break;
                }
            }
        }

        if (resolvedType == null && !string.IsNullOrEmpty(member.Name))
        {
            // These are matched as key suffixes. When several keys end with the same variant, the
            // first in enumeration order is taken; for example "Pet" matches
            // "#/components/schemas/Pet".
            var variants = new[]
            {
                member.Name,
                member.Name.ToLowerInvariant(),
                _nameFormatter.FormatPropertyName(member.Name),
                _nameFormatter.FormatPathName(member.Name)
            };
            foreach (var variant in variants)
            {
                var key = _components.SchemaReferences.Keys.FirstOrDefault(k =>
                    k.EndsWith("/" + variant) || k.EndsWith("/schemas/" + variant) || k == "#/components/schemas/" + variant);
                if (key != null)
                {
                    resolvedType = _components.SchemaReferences[key];
                    break;
                }
            }
        }

        if (resolvedType != null)
        {
            AddPlaceholder(arguments, placeholders, resolvedType);
        }
        else if (BrowserTypes.Contains(member.Name))
        {
            arguments.Add(member.Name);
        }
        else if (member.Info == SchemaKind.Union)
        {
            // A name that does not already end in "Union" is formatted and given the suffix, then
            // looked up among the type definitions.
            var unionName = member.Name;
            if (!string.IsNullOrEmpty(unionName) && !unionName.EndsWith("Union"))
                unionName = _nameFormatter.FormatSchemaName(unionName) + "Union";

            if (_components.TypeDefinitions.ContainsKey(unionName))
                AddPlaceholder(arguments, placeholders, _components.TypeDefinitions[unionName]);
            else
                arguments.Add(unionName);
        }
        else
        {
            // The last fallback writes the name as text, with no placeholder to bind.
            arguments.Add(member.Name);
        }
    }

    /// <summary>
    /// Maps an OpenAPI primitive type name to a CLR type
    /// </summary>
    private static Type? MapPrimitive(string? name, Type? fallback)
    {
        // Matching ignores case, and both "number" and "integer" map to int. A null name returns
        // the fallback.
        switch (name?.ToLowerInvariant())
        {
            case "string":
                return typeof(string);
            case "number":
            case "integer":
                return typeof(int);
            case "boolean":
                return typeof(bool);
            default:
                return fallback;
        }
    }

    private static void AddPlaceholder(List<string> arguments, Dictionary<string, object> placeholders, object value)
    {
        // Keys come from the placeholder count, so an empty dictionary gives "$ref0" and then
        // "$ref1". The "$ref" and "$unknown" keys share one counter: after "$unknown0", the next
        // key is "$ref1".
        var key = string.Format("$ref{0}", placeholders.Count);
        arguments.Add(key);
        placeholders[key] = value;
    }

    private static void AddArrayPlaceholder(List<string> arguments, Dictionary<string, object> placeholders, object value)
    {
        var key = string.Format("$ref{0}", placeholders.Count);
        arguments.Add("Array<" + key + ">");
        placeholders[key] = value;
    }

    private static void AddUnknownArrayPlaceholder(List<string> arguments, Dictionary<string, object> placeholders)
    {
        // The object placeholder keeps the argument bindable even though the item type is unknown.
        var key = string.Format("$unknown{0}", placeholders.Count);
        placeholders[key] = typeof(object);
        arguments.Add("Array<" + key + ">");
    }
}
