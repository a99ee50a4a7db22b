/*
 * Turns a schema entry into a TypeDescriptor. Arrays and maps recurse into their element or value
 * schema, and every other schema is handed to the type sanitizer. A resolved binding comes first,
 * then a CLR type, then a plain name. Schemas of kind Any, schemas the sanitizer cannot resolve,
 * and schemas whose name was already seen all become the object descriptor. One visited set of
 * names is shared through each top-level build.
 */
using System.Collections.Generic;
using Abstractions;
using App.Documents;

namespace TypeScriptGeneration;

/// <summary>
/// Builds type descriptors for schemas, covering arrays, records, references and named types.
/// </summary>
internal class TypeDescriptorBuilder : IAngularTypeMapper
{
    private readonly ITypeSanitizer _typeSanitizer;
    private readonly ComponentsModel _componentsModel;
    private readonly INameFormatter _nameFormatter;
    private readonly INameSanitizer _nameSanitizer;

    public TypeDescriptorBuilder(
        ITypeSanitizer typeSanitizer,
        ComponentsModel componentsModel,
        INameFormatter nameFormatter,
        INameSanitizer nameSanitizer)
    {
        _typeSanitizer = typeSanitizer;
        _componentsModel = componentsModel;
        _nameFormatter = nameFormatter;
        _nameSanitizer = nameSanitizer;
    }

    /// <summary>
    /// Starts each top-level build with an empty visited set, so names seen in an earlier call have
    /// no effect.
    /// </summary>
    public TypeDescriptor? BuildDescriptor(PathEntry schema)
    {
        return BuildDescriptor(schema, new HashSet<string>());
    }

    /// <summary>
    /// Names are added and never removed. A named schema reached a second time anywhere in the same
    /// build, even in a sibling branch, becomes object. Schemas with an empty name are never
    /// tracked.
    /// </summary>
    private TypeDescriptor? BuildDescriptor(PathEntry? schema, HashSet<string> visited)
    {
        if (schema == null)
            return null;

        // Already visited: fall back to object to stop recursion
        if (!string.IsNullOrEmpty(schema.Name) && !visited.Add(schema.Name))
            return CreateObjectDescriptor();

        if (schema.Info == SchemaKind.Any)
            return CreateObjectDescriptor();

        // The kind must match and its info must be present. An Array with null ArrayInfo falls
        // through to the sanitizer instead.
        if (schema.Info == SchemaKind.Array && schema.ArrayInfo != null)
        {
            return new TypeDescriptor
            {
                IsArray = true,
                ElementType = schema.ArrayInfo.Condition != null
                    ? BuildDescriptor(schema.ArrayInfo.Condition, visited)
                    : CreateObjectDescriptor(),
                Kind = ContentKind.Array
            };
        }

        if (schema.Info == SchemaKind.Map && schema.DictionaryInfo != null)
        {
            return new TypeDescriptor
            {
                IsRecord = true,
                ValueType = schema.DictionaryInfo.ValueType != null
                    ? BuildDescriptor(schema.DictionaryInfo.ValueType, visited)
                    : CreateObjectDescriptor(),
                Kind = ContentKind.Record
            };
        }

        var extracted = _typeSanitizer.ResolveSchema(schema);
        // A result with no binding, no CLR type and no name is treated the same as a null result.
        if (extracted == null
            || (extracted.GetBinding() == null && extracted.GetClrType() == null && string.IsNullOrEmpty(extracted.GetName())))
        {
            return CreateObjectDescriptor();
        }

        // Binding wins over CLR type and name, so a schema that resolves to both a binding and a
        // CLR type becomes a Reference.
        if (extracted.GetBinding() != null)
        {
            return new TypeDescriptor
            {
                Descriptor = extracted.GetBinding(),
                Kind = ContentKind.Reference
            };
        }

        if (extracted.GetClrType() != null)
        {
            return new TypeDescriptor
            {
                ClrType = extracted.GetClrType(),
                Kind = ContentKind.ClrType
            };
        }

        return new TypeDescriptor
        {
            Name = extracted.GetName(),
            Kind = ContentKind.Named
        };
    }

    /// <summary>
    /// A non-null Type starts a fresh build with its own visited set. Without one, a non-empty
    /// Description is used as the type name. When neither is present, the result is null.
    /// </summary>
    public TypeDescriptor? BuildDescriptor(NamedTypeInfo? info)
    {
        if (info?.Type != null)
            return BuildDescriptor(info.Type);

        if (!string.IsNullOrEmpty(info?.Description))
        {
            return new TypeDescriptor
            {
                Name = info!.Description,
                Kind = ContentKind.Named
            };
        }

        return null;
    }

    private static TypeDescriptor CreateObjectDescriptor()
    {
        return new TypeDescriptor
        {
            ClrType = typeof(object),
            Kind = ContentKind.ClrType
        };
    }
}
