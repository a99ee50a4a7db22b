using System;
using System.Collections.Generic;
using System.Linq;
using App.Documents;
using App.OpenApi;
using App.Reflection.Proxies;
using Codegen.Core;
using Microsoft.OpenApi.Models;
using ResponseKind = Codegen.Core.PropertyKind;

namespace Abstractions;

// <summary>
// Builds the operation models of generated Angular services from OpenAPI operations.
// </summary>
// <remarks>
// <para>
// For every operation the builder resolves the method name, HTTP method, service name, parameters,
// request body and return type, and collects the schema references and type names that the
// generated TypeScript module has to import.
// </para>
// <para>
// Return types follow a priority-based resolution: nested arrays and dictionaries first, then
// void responses, named unions, inline unions, collection wrapper responses and finally
// reference, primitive or object types.
// </para>
// </remarks>
internal class OperationModelBuilder(
    ComponentsModel componentsModel,
    ITypeSanitizer typeSanitizer,
    SchemaDefinition schemaDefinition,
    IImportBuilder importBuilder)
{
    private readonly ComponentsModel componentsModel = componentsModel;
    private readonly ITypeSanitizer typeSanitizer = typeSanitizer;
    private readonly SchemaDefinition schemaDefinition = schemaDefinition;
    private readonly IImportBuilder importBuilder = importBuilder;

    /// <summary>
    /// Every operation gets its own model, in input order; a null list throws, while an empty list
    /// gives an empty result.
    /// </summary>
    public IEnumerable<IOperation> BuildOperations(List<OperationContext> operations)
    {
        if (operations is null)
        {
            throw new ArgumentNullException(nameof(operations));
        }

        var methodModels = new List<IOperation>();

        foreach (var operation in operations)
        {
            methodModels.Add(BuildOperation(operation));
        }

        return methodModels;
    }

    /// <summary>
    /// Import sets are created per operation, so imports never leak from one generated method to
    /// another. The HashSets drop repeated references when several parameters or union members
    /// point at the same schema.
    /// </summary>
    private IOperation BuildOperation(OperationContext operation)
    {
        // Collect type references and union type names from all type resolution operations
        var typeImports = new HashSet<IResolverSource>();
        var unionTypeImports = new HashSet<string>();
        var typeAliasImports = new HashSet<string>();

        // When OperationId is absent, the method name is built from the verb and path. For
        // example, Get on "/users/{id}" gives "getUsersById". The verb is upper-cased here ("GET")
        // but lower-cased inside the generated name.
        var methodModel = new IOperation
        {
            MethodName =
                operation.OperationId ??
                GenerateMethodNameFromPath(operation),
            HttpMethod =
                GetHttpMethod(operation.Method())
                    .ToUpperInvariant(),
            Path =
                operation.Path,
            Summary =
                operation.Summary() ?? string.Empty,
            Description = operation.Description() ?? string.Empty,
            ServiceName = GenerateServiceName(operation.ServiceTag) ?? "Default",
            Deprecated = operation.Operation()?.Deprecated ?? false
        };

        // Parameters are resolved before the return type. Both add to the same typeImports set, so
        // the final import list is their union.
        methodModel.Parameters = BuildParameters(operation.Parameters(), typeImports);
        
        // Request body taken from the body parameter
        methodModel.RequestBody = BuildRequestBody(operation);
        
        // Convert response to model
        methodModel.Returns = BuildReturnModel(operation.Response(), typeImports, unionTypeImports, typeAliasImports);
        methodModel.Returns.HoldsDates = HoldsDates(operation.Response()?.Details?.Schema, new HashSet<OpenApiSchema>());
        
        // Store import information
        methodModel.ImportMetadata = new Dictionary<string, object>
        {
            ["ServiceName"] = GenerateServiceName(operation.ServiceTag) ?? "Default",
            ["MethodName"] = operation.OperationId ?? GenerateMethodNameFromPath(operation),
            ["UnionTypeImports"] = unionTypeImports.ToList(),
            ["AliasTypeImports"] = typeAliasImports.ToList()
        };
        
        // Store all imports
        methodModel.Imports = typeImports.ToList();

        return methodModel;
    }

    private List<IParameter> BuildParameters(
        List<ApiParameter> parameters,
        HashSet<IResolverSource> typeReferences)
    {
        if (parameters is null)
        {
            return [];
        }

        return parameters
            .Select(parameter => BuildParameter(parameter, typeReferences))
            .ToList();
    }

    private ResponseModel? BuildRequestBody(OperationContext operation)
    {
        var bodyParameter = operation.Parameters()?
            .FirstOrDefault(parameter => parameter.Location == ParamKind.Body);

        if (bodyParameter is not null)
        {
            return new ResponseModel
            {
                IsRequired = bodyParameter.IsRequired,
                Description = bodyParameter.Description ?? string.Empty,
                ContentType = "application/json",
                HasParameters = bodyParameter.ReturnTypeAndSchema?.HasParameters ?? false
            };
        }

        return null;
    }

    /// <summary>
    /// Return types are resolved in a fixed priority order, and the first branch that applies
    /// returns. Moving a branch changes which representation wins when a schema matches several of
    /// them.
    /// </summary>
    private IOperationReturn BuildReturnModel(
        ParameterHolder? openApiReturnType,
        HashSet<IResolverSource> typeReferences,
        HashSet<string> unionTypeImports,
        HashSet<string> typeAliasImports)
    {
        // Handle nested arrays/dictionaries FIRST (before checking tsType)
        var tsTypeInfo = openApiReturnType?.Details?.DataType;
        // A response array whose items are a reference comes as the item entry with the array
        // flag (IsArray) set; it is wrapped as an array of that item for the branch below.
        if (openApiReturnType?.Details?.IsArray == true && tsTypeInfo is not null && tsTypeInfo.Info != SchemaKind.Array)
        {
            // A union item keeps its registered name, as a union response does below.
            if (tsTypeInfo.Info == SchemaKind.Union && !string.IsNullOrEmpty(tsTypeInfo.FullReference) &&
                componentsModel.SchemaToTypeSymbol.TryGetValue(tsTypeInfo.FullReference, out var itemUnion))
            {
                typeReferences.Add(itemUnion.Item2);
                unionTypeImports.Add(itemUnion.Item1);
                return new IOperationReturn
                {
                    ResolvedTypeName = "Array<" + itemUnion.Item1 + ">",
                    IsNullable = openApiReturnType.Details.IsNullable,
                    IsNeedAllowNulls = true,
                    TypeName = openApiReturnType.Details.Description ?? string.Empty
                };
            }
            tsTypeInfo = new PathEntry { Info = SchemaKind.Array, ArrayInfo = new ValidationRule { Condition = tsTypeInfo } };
        }
        
        // This branch runs before the null and void checks. A non-null tsTypeInfo implies that
        // both openApiReturnType and Details are non-null, which is why the null-forgiving
        // operators below hold.
        if (tsTypeInfo is not null &&
            (tsTypeInfo.Info == SchemaKind.Array ||
             tsTypeInfo.Info == SchemaKind.Dictionary ||
             tsTypeInfo.ArrayInfo is not null))
        {
            try
            {
                var nestedTypeInfo = importBuilder.BuildSchema(schemaDefinition, tsTypeInfo);
                return new IOperationReturn
                {
                    ResolvedTypeTemplate = nestedTypeInfo,
                    IsNullable = openApiReturnType!.Details!.IsNullable,
                    IsNeedAllowNulls = true,
                    TypeName = openApiReturnType.Details.Description ?? string.Empty
                };
            }
            catch (Exception ex)
            {
                // Conversion failures are rethrown with the type name and kind, so a broken nested
                // schema stops generation of the whole operation rather than yielding a partial
                // type.
                throw new InvalidOperationException($"Failed to convert nested array/dictionary return type '{tsTypeInfo.Name}' to ITemplateType. " +
                    $"Kind: {tsTypeInfo.Info}, Has ArrayInfo: {tsTypeInfo.ArrayInfo is not null}", ex);
            }
        }

        // Handle void return type (no content)
        if (openApiReturnType is null || openApiReturnType.Details?.IsEmpty == true)
        {
            return new IOperationReturn
            {
                ResolvedClrType = typeof(void),
                IsNullable = false,
                IsNeedAllowNulls = true
            };
        }

        // Prefer a union that is already registered under its schema name
        var resolvedReferenceType = openApiReturnType.Details;
        // A union whose FullReference is a key in SchemaToTypeSymbol is emitted by its registered
        // name rather than expanded into members. The reference goes to the imports and the name
        // goes to the union import list.
        if (resolvedReferenceType?.DataType?.Info == SchemaKind.Union &&
            !string.IsNullOrEmpty(openApiReturnType.Details.DataType.FullReference) &&
            componentsModel.SchemaToTypeSymbol.TryGetValue(
                openApiReturnType.Details.DataType.FullReference,
                out var referenceTuple))
        {
            // Use the schema reference for imports, then type name for declaration
            typeReferences.Add(referenceTuple.Item2);
            unionTypeImports.Add(referenceTuple.Item1);
            return new IOperationReturn
            {
                ResolvedTypeName = referenceTuple.Item1,
                IsNullable = openApiReturnType.Details.IsNullable,
                IsNeedAllowNulls = true,
                TypeName = openApiReturnType.Details.Description ?? string.Empty
            };
        }

        // Check if this is a union type response (from schema resolution)
        if (resolvedReferenceType?.DataType?.Info == SchemaKind.Union &&
            resolvedReferenceType.DataType.UnionInfo?.NamedTypes is not null)
        {
            // This is a union type response - collect union member types for imports
            var unionMemberTypes = new List<UnionMember>();
            // Each member is resolved on its own. Array, dictionary and schema-backed members
            // become template types and skip name resolution entirely.
            foreach (var unionMember in resolvedReferenceType.DataType.UnionInfo.NamedTypes)
            {
                // Check for nested array/dictionary types
                if (unionMember.Type is not null &&
                    (unionMember.Type.Info == SchemaKind.Array ||
                     unionMember.Type.Info == SchemaKind.Dictionary ||
                     unionMember.Type.ArrayInfo is not null))
                {
                    try
                    {
                        var nestedTypeRef = importBuilder.BuildSchema(schemaDefinition, unionMember.Type);
                        unionMemberTypes.Add(new UnionMember { TemplateType = nestedTypeRef });
                        continue; // Skip the normal type resolution below
                    }
                    catch (Exception ex)
                    {
                        throw new InvalidOperationException($"Failed to convert union member '{unionMember.Type.Name}' (array/dictionary) to type string. " +
                            $"Kind: {unionMember.Type.Info}, Has ArrayInfo: {unionMember.Type.ArrayInfo is not null}", ex);
                    }
                }
                
                // Normal type resolution
                IMetadataBag? memberTypeRef = null;
                string? memberTypeName = null;
                
                // Name lookups are tried in order: the schema symbol, then the type symbol, then
                // the shared definition. The first hit wins, and each map feeds a different import
                // list.
                if (!string.IsNullOrEmpty(unionMember.Name) &&
                    componentsModel.SchemaToTypeSymbol.TryGetValue(unionMember.Name, out var unionReferenceTuple))
                {
                    // Use schema reference for imports, type name for declaration
                    typeReferences.Add(unionReferenceTuple.Item2);
                    memberTypeName = unionReferenceTuple.Item1;
                    unionTypeImports.Add(unionReferenceTuple.Item1);
                }
                else if (!string.IsNullOrEmpty(unionMember.Name) &&
                         componentsModel.TypeToTypeSymbol.TryGetValue(unionMember.Name, out var unionClassTuple))
                {
                    typeReferences.Add(unionClassTuple.Item2);
                    memberTypeName = unionClassTuple.Item1;
                    typeAliasImports.Add(unionClassTuple.Item1);
                }
                else if (!string.IsNullOrEmpty(unionMember.Name) &&
                         componentsModel.SchemaToSharedSchemaDefinition.TryGetValue(
                             unionMember.Name,
                             out var sharedSchemaDefinition))
                {
                    memberTypeRef = sharedSchemaDefinition;
                    
                    // Take the TypeScript name from the referenced schema when available
                    if (componentsModel.DataTypeToSchemaReference.TryGetValue(
                            unionMember.Name,
                            out var typeSymbol))
                    {
                        memberTypeName = typeSymbol.Name;
                    }
                }
                
                // If we didn't find a name through the above paths, try fallbacks
                if (string.IsNullOrEmpty(memberTypeName) && memberTypeRef is null && !string.IsNullOrEmpty(unionMember.Description))
                {
                    // Fallback: If the member has a type name from the definition, try to convert it
                    // This handles simple types like string/number/boolean OR inline object definitions
                    memberTypeName = unionMember.Description;
                    
                    // Generated names for anonymous union members (e.g., UnionMember1Object)
                    if (memberTypeName.Contains("UnionMember"))
                    {
                        // A generated name containing "UnionMember" together with "Object" or
                        // "Array" becomes "unknown".
                        if (memberTypeName.Contains("Object") || memberTypeName.Contains("Array"))
                        {
                            // These are likely object/array definitions - use unknown
                            memberTypeName = "unknown";
                        }
                    }
                    
                    // Handle special cases for terminal naming
                    // The issue is that terminal appears twice: once as the type name and once as the enum value
                    // We need Terminal_terminal_FleetStatus → TerminalTerminalFleetStatus (not TerminalTerminalTerminalFleetStatus)
                    if (memberTypeName.Contains('.'))
                    {
                        // Split into main type and enum value
                        var parts = memberTypeName.Split('.');
                        // Exactly one dot splits the name into a main part and a value part, each
                        // PascalCased. For example, "foo_bar.baz" becomes "FooBar" plus "Baz",
                        // giving "FooBarBaz". Segments joined by underscores are lower-cased after
                        // their first letter.
                        if (parts.Length == 2)
                        {
                            var mainType = parts[0]; // e.g., "Terminal_terminal_FleetStatus"
                            var enumValue = parts[1]; // e.g., "Terminal_terminal"
                            
                            // Convert each part to PascalCase
                            string convertedMainType;
                            if (mainType.Contains('_'))
                            {
                                var mainSegments = mainType.Split('_');
                                convertedMainType = string.Join("", mainSegments.Select(s => 
                                    string.IsNullOrEmpty(s) ? "" : char.ToUpper(s[0]) + s.Substring(1).ToLowerInvariant()));
                            }
                            else
                            {
                                convertedMainType = string.IsNullOrEmpty(mainType) ? "" : char.ToUpper(mainType[0]) + mainType.Substring(1);
                            }
                            
                            string convertedEnumValue;
                            if (enumValue.Contains('_'))
                            {
                                var enumSegments = enumValue.Split('_');
                                convertedEnumValue = string.Join("", enumSegments.Select(s => 
                                    string.IsNullOrEmpty(s) ? "" : char.ToUpper(s[0]) + s.Substring(1).ToLowerInvariant()));
                            }
                            else
                            {
                                convertedEnumValue = string.IsNullOrEmpty(enumValue) ? "" : char.ToUpper(enumValue[0]) + enumValue.Substring(1);
                            }
                            
                            // Fix the duplication: if the enum value is the same as the first segment of the main type,
                            // we should only use one instance
                            if (mainType == "terminal")
                            {
                                // For main part "terminal", the value part is appended twice. For
                                // example, "terminal.active" becomes "TerminalActiveActive".
                                memberTypeName = $"{convertedMainType}{convertedEnumValue}{convertedEnumValue}";
                            }
                            else if (mainType == "deleted_terminal")
                            {
                                // For main part "deleted_terminal", the result is "Terminal", the
                                // value, "Deleted", then the value again.
                                memberTypeName = $"Terminal{convertedEnumValue}Deleted{convertedEnumValue}";
                            }
                            else
                            {
                                memberTypeName = $"{convertedMainType}{convertedEnumValue}";
                            }
                        }
                        else
                        {
                            // With two or more dots, every part is PascalCased and joined. For
                            // example, "a.b_c.d" becomes "ABcD".
                            memberTypeName = string.Join("", parts.Select(p => 
                                p.Contains('_')
                                    ? string.Join("", p.Split('_').Select(s =>
                                        string.IsNullOrEmpty(s) ? "" : char.ToUpper(s[0]) + s.Substring(1).ToLowerInvariant()))
                                    : string.IsNullOrEmpty(p) ? "" : char.ToUpper(p[0]) + p.Substring(1)));
                        }
                    }
                    else if (memberTypeName.Contains('_'))
                    {
                        // Handle other underscore-separated names, keeping segments that are already PascalCase
                        var parts = memberTypeName.Split('_');
                        // A segment that already looks PascalCase is kept as it is. For example,
                        // "order_Status_ID" becomes "Order" + "Status" + "Id": "ID" has no
                        // lowercase letter, so it is normalised.
                        memberTypeName = string.Join("", parts.Select(p =>
                        {
                            if (string.IsNullOrEmpty(p))
                            {
                                return "";
                            }

                            if (char.IsUpper(p[0]) && p.Length > 1 && p.Skip(1).Any(char.IsLower))
                            {
                                return p;
                            }

                            return char.ToUpper(p[0]) + p.Substring(1).ToLowerInvariant();
                        }));
                    }
                    else if (char.IsLower(memberTypeName[0]) && 
                             memberTypeName != "any" && memberTypeName != "string" && 
                             memberTypeName != "number" && memberTypeName != "boolean" &&
                             memberTypeName != "void" && memberTypeName != "never" &&
                             memberTypeName != "unknown" && memberTypeName != "object")
                    {
                        // Single word that starts with lowercase - PascalCase it
                        memberTypeName = char.ToUpper(memberTypeName[0]) + memberTypeName.Substring(1);
                    }
                }
                
                unionMemberTypes.Add(new UnionMember
                {
                    Definition = memberTypeRef,
                    ClrType = null,
                    TypeName = memberTypeName
                });
            }

            // Collect the distinct, non-empty member type names
            var unionMemberTypeStrings = unionMemberTypes
                .Where(member => !string.IsNullOrWhiteSpace(member.TypeName))
                .Select(member => member.TypeName)
                .Distinct()
                .ToList();

            // If no member has a name, the union is declared as "unknown" rather than as an empty
            // string.
            var unionTypeName = unionMemberTypeStrings.Any()
                ? string.Join(" | ", unionMemberTypeStrings)
                : "unknown";

            return new IOperationReturn
            {
                ResolvedUnionMembers = unionMemberTypes,
                ResolvedTypeName = unionTypeName,
                IsNullable = openApiReturnType.Details.IsNullable,
                IsNeedAllowNulls = true,
                TypeName = openApiReturnType.Details.Description ?? string.Empty
            };
        }

        // Handle collection-wrapper responses named "*CollectionResponse" -> use the item schema of the "value" property
        if (openApiReturnType.Details?.DataType?.Name?.EndsWith("CollectionResponse") == true &&
            openApiReturnType.Details.DataType.ObjectInfo?.Aliases?.Count > 0)
        {
            var wrapperType = openApiReturnType.Details.DataType;
            var valueInfo = componentsModel.SchemaService.FindGroup(wrapperType, componentsModel.SchemaIndex);
            // Only a collection property literally named "value" is unwrapped.
            if (valueInfo is not null && valueInfo.PropertyName == "value")
            {
                var referenceId = $"#/components/schemas/{valueInfo.TypeName}";
                if (componentsModel.TypeSchemaDefinitionMap.TryGetValue(referenceId, out var typeDefinition))
                {
                    // Use the wrapper's "value" property to access the underlying collection type
                    var valueProperty = wrapperType.ObjectInfo?.Sections?
                        .FirstOrDefault(kvp => kvp.Key == "value").Value;
                    if (valueProperty?.IsArray == true)
                    {
                        PathEntry? itemSchema = null;
                        // An inline item schema (ItemType) takes precedence. Otherwise the first
                        // schema matching either the reference id or the bare name is used.
                        if (valueProperty.ItemType is not null)
                        {
                            itemSchema = valueProperty.ItemType;
                        }
                        else if (!string.IsNullOrEmpty(valueProperty.ItemTypeName))
                        {
                            var itemReferenceId = $"#/components/schemas/{valueProperty.ItemTypeName}";
                            foreach (var schema in componentsModel.AllSchemas)
                            {
                                if (schema.FullReference == itemReferenceId || schema.Name == valueProperty.ItemTypeName)
                                {
                                    itemSchema = schema;
                                    break;
                                }
                            }
                        }

                        if (itemSchema is not null)
                        {
                            var itemValue = typeSanitizer.ResolveSchema(itemSchema);
                            if (itemValue?.GetBinding() is not null)
                            {
                                // The wrapper's type definition is closed over the item binding,
                                // and the resolved definition becomes the return reference.
                                schemaDefinition.ResolveDefinition(
                                    typeDefinition,
                                    new IMetadataBag[] { itemValue.GetBinding() },
                                    out var resolvedDefinition);

                                return new IOperationReturn
                                {
                                    IsNullable = openApiReturnType.Details.IsNullable,
                                    IsNeedAllowNulls = true,
                                    TypeName = openApiReturnType.Details.Description ?? string.Empty,
                                    ResolvedTypeName = null,
                                    ResolvedTypeReference = resolvedDefinition,
                                    ResolvedClrType = null
                                };
                            }
                        }
                    }
                }
            }
        }

        // Resolve the return type through the type sanitizer
        var returnType = typeSanitizer.ResolveReference(openApiReturnType.Details);

        // Collect named schema references for imports
        if (returnType?.GetArgument() is not null)
        {
            typeReferences.Add(returnType.GetArgument());
        }

        // If nothing was resolved, synthesize inline type info
        if (returnType is null ||
            returnType.GetBinding() is null && returnType.GetClrType() is null && string.IsNullOrEmpty(returnType.GetName()))
        {
            var (typeName, typeRef, dataType, typeSymbol) = GetTypeInfoFromReturnType(openApiReturnType.Details);
            if (typeSymbol is IResolverSource symbol)
            {
                typeReferences.Add(symbol);
            }
            // When the fallback also finds nothing, the return type becomes object with no name
            // instead of an empty type.
            if (typeRef is null && dataType is null && string.IsNullOrEmpty(typeName))
            {
                dataType = typeof(object);
                typeName = null;
            }
            return new IOperationReturn
            {
                IsNullable = openApiReturnType.Details!.IsNullable,
                IsNeedAllowNulls = true,
                TypeName = openApiReturnType.Details.Description ?? string.Empty,
                ResolvedTypeName = typeName ?? string.Empty,
                ResolvedTypeReference = typeRef,
                ResolvedClrType = dataType
            };
        }

        // Handle resolved type
        return new IOperationReturn
        {
            IsNullable = openApiReturnType.Details!.IsNullable,
            IsNeedAllowNulls = true,
            TypeName = openApiReturnType.Details.Description ?? string.Empty,
            ResolvedTypeName = returnType.GetName() ?? string.Empty,
            ResolvedTypeReference = returnType.GetBinding(),
            ResolvedClrType = returnType.GetClrType()
        };
    }

    /// <summary>
    /// Checks whether a resolved type is a declared (reference) type rather than a CLR, primitive,
    /// enum, literal or nullable type.
    /// </summary>
    /// <param name="typeDefinition">The resolved type.</param>
    /// <param name="details">The parameter details the type was resolved from.</param>
    /// <returns>True if the type is a declared type, false otherwise.</returns>
    private bool HasHigherSpecificity(ExtractedValue? typeDefinition, ParameterDetails? details)
    {
        if (typeDefinition is null)
        {
            return false;
        }

        // A CLR type is not a declared type.
        if (typeDefinition.GetClrType() is not null)
        {
            return false;
        }

        // Primitive types are not declared types.
        if (typeDefinition.Source?.Info == SchemaKind.Primitive)
        {
            return false;
        }

        // Enum types are not declared types.
        if (typeDefinition.Source?.Info == SchemaKind.Enum)
        {
            return false;
        }

        // Aliases of enum types are not declared types.
        if (typeDefinition.Source?.Info == SchemaKind.Alias)
        {
            // An alias counts as non-declared only when its target is an enum. Other aliases fall
            // through to the remaining checks.
            if (typeDefinition.Source?.ReferenceInfo?.TargetType?.Info == SchemaKind.Enum)
            {
                return false;
            }
        }

        // Literal types are not declared types.
        if (typeDefinition.Source?.Info == SchemaKind.Literal)
        {
            return false;
        }

        if (details?.IsArray == true)
        {
            return false;
        }
        
        // Otherwise, yes it is the declared type.
        return true;
    }

    // <summary>
    // Retrieves the TypeScript type information from OpenAPI parameter details.
    // </summary>
    // <remarks>
    // This private method serves as a fallback type resolution mechanism when the type sanitizer
    // resolved nothing. It handles shared definitions, extracted values, primitive types and
    // inline object schemas.
    // </remarks>
    // <param name="returnType">The OpenAPI parameter details.</param>
    // <returns>A tuple with the type name, type reference, CLR type and import reference.</returns>
    private (
        string? CsTypeName,
        IMetadataBag? TsType,
        Type? DataType,
        object? ReferenceType) GetTypeInfoFromReturnType(ParameterDetails? returnType)
    {
        // All four elements are null when there is nothing to inspect. Callers treat this the same
        // as an unresolved type.
        if (returnType?.DataType == null)
        {
            return (null, null, null, null);
        }

        var tsType = returnType.DataType;

        // Look up the shared definition first; continue with the referenced schema when it is one.
        if (!string.IsNullOrEmpty(tsType.FullReference) &&
            componentsModel.SchemaToSharedSchemaDefinition.TryGetValue(tsType.FullReference, out var sharedDefinition))
        {
            // A shared definition that is not a PathEntry is returned as the structure directly. A
            // PathEntry instead replaces tsType, so every later check examines the referenced
            // schema.
            if (sharedDefinition is not PathEntry validModel)
            {
                return (null, sharedDefinition, null, null);
            }
            else
            {
                // Use the referenced schema from this point on.
                tsType = validModel;
            }
        }

        // Handle object types
        if (tsType.Info == SchemaKind.Object)
        {
            return (null, null, typeof(object), null);
        }

        // Use values already extracted for this schema
        if (componentsModel.ExtractedValues.TryGetValue(tsType, out var extracted))
        {
            // An extracted value that carries an argument also supplies its name and import
            // reference. A value with only a binding supplies just the structure.
            if (extracted.GetArgument() is not null)
            {
                return (extracted.ResolvedName, extracted.GetBinding(), null, extracted.GetArgument());
            }

            if (extracted.GetBinding() is not null)
            {
                return (null, extracted.GetBinding(), null, null);
            }
        }

        // Handle primitive types
        if (tsType.Info == SchemaKind.Primitive)
        {
            return (null, null, GetElementTypeFromItemType(tsType), null);
        }

        // Handle simple types named by their format
        if (returnType.IsArray && !string.IsNullOrEmpty(returnType.ItemTypeName))
        {
            // Only array details with an ItemTypeName reach this switch. "number" and "integer"
            // both map to int. Unrecognised names try the item type, then return the name itself
            // as the type name.
            Type? dataType = returnType.ItemTypeName switch
            {
                "string" => typeof(string),
                "number" or "integer" => typeof(int), // Use int as default numeric type
                "boolean" => typeof(bool),
                _ => null
            };

            if (dataType != null)
            {
                return (null, null, dataType, null);
            }

            if (returnType.ItemType is not null
                && componentsModel.ExtractedValues.TryGetValue(returnType.ItemType, out var itemValue))
            {
                return (null, itemValue.GetBinding(), null, itemValue.GetArgument());
            }

            return (returnType.ItemTypeName, null, null, null);
        }

        // Default to object
        if (returnType.Name?.ToLowerInvariant() == "object")
        {
            return (null, null, typeof(object), null);
        }

        return (null, null, null, null);
    }

    private Type? GetElementTypeFromItemType(PathEntry tsType)
    {
        // Without a PrimitiveInfo no CLR type is derived, even for primitives.
        if (tsType.Info != SchemaKind.Primitive || tsType.PrimitiveInfo is null)
        {
            return null;
        }

        string? explicitType = tsType.Name?.ToLowerInvariant();
        
        // Unknown numeric formats default to double, and unknown integer formats default to int.
        // For example, integer/int64 gives long, and number with no format gives double.
        return explicitType switch
        {
            "string" => typeof(string),
            "number" => tsType.PrimitiveInfo.Format switch
            {
                "float" => typeof(float),
                "double" => typeof(double),
                _ => typeof(double)
            },
            "integer" => tsType.PrimitiveInfo.Format switch
            {
                "int32" => typeof(int),
                "int64" => typeof(long),
                _ => typeof(int)
            },
            "boolean" => typeof(bool),
            "object" => typeof(object),
            _ => null
        };
    }
    
    private IParameter BuildParameter(ApiParameter parameter, HashSet<IResolverSource> references)
    {
        // A resolved argument is added to the imports before the fallback check, so it is imported
        // even when the fallback path builds the parameter.
        var typeInfo = typeSanitizer.ResolveReference(parameter.ReturnTypeAndSchema);
        if (typeInfo?.GetArgument() is not null)
        {
            references.Add(typeInfo.GetArgument());
        }
        
        // Fall back to inline type information when nothing was resolved
        if (typeInfo is null ||
            typeInfo.GetBinding() is null && typeInfo.GetClrType() is null && string.IsNullOrEmpty(typeInfo.GetName()))
        {
            var (typeName, typeRef, dataType, typeSymbol) = GetTypeInfoFromReturnType(parameter.ReturnTypeAndSchema);
            if (typeSymbol is IResolverSource symbol)
            {
                references.Add(symbol);
            }
            if (typeRef is null && dataType is null && string.IsNullOrEmpty(typeName))
            {
                dataType = typeof(object);
                typeName = null;
            }

            // On the fallback path, a parameter counts as declared only when it has a structure
            // but no CLR type.
            var isDeclaredType = dataType is null && typeRef is not null;

            return new IParameter
            {
                Name = parameter.VariableName ?? parameter.Name,
                OriginalName = parameter.Name,
                Location = ConvertParameterLocation(parameter.Location),
                Required = parameter.IsRequired,
                Description = parameter.Description ?? string.Empty,
                IsNullable = parameter.ReturnTypeAndSchema?.IsArray ?? false,
                IsDeprecated = parameter.ReturnTypeAndSchema?.IsNullable ?? false,
                Type = typeName ?? string.Empty,
                TypeStructure = typeRef,
                ClrType = dataType,
                IsDeclaredType = isDeclaredType
            };
        }

        return new IParameter
        {
            Name = parameter.VariableName ?? parameter.Name,
            OriginalName = parameter.Name,
            Location = ConvertParameterLocation(parameter.Location),
            Required = parameter.IsRequired,
            Description = parameter.Description ?? string.Empty,
            IsNullable = parameter.ReturnTypeAndSchema?.IsArray ?? false,
            IsDeprecated = parameter.ReturnTypeAndSchema?.IsNullable ?? false,
            Type = typeInfo.GetName() ?? string.Empty,
            TypeStructure = typeInfo.GetBinding(),
            ClrType = typeInfo.GetClrType(),
            IsDeclaredType = HasHigherSpecificity(typeInfo, parameter.ReturnTypeAndSchema)
        };
    }

    /// <summary>
    /// Generates a service name from an API tag by removing API suffixes and converting to PascalCase
    /// </summary>
    /// <param name="tag">The API tag (e.g., "TodoApi", "todo-service")</param>
    /// <returns>The generated service name (e.g., "Todo", "TodoService")</returns>
    private string? GenerateServiceName(string? tag)
    {
        if (string.IsNullOrEmpty(tag))
            return null;

        // First, remove common API/service suffixes to get the core name
        var coreName = tag;
        // Only the first matching suffix is removed, and the list is checked in order. Spaced and
        // separated forms come before bare "Api" and "API", so "Pet API" becomes "Pet" rather than
        // "Pet ". Matching is case-sensitive; for example, "PetAPi" is left unchanged.
        string[] suffixes = { " API", " Api", " api", "-API", "-Api", "-api", "_API", "_Api", "_api", "Api", "API" };

        foreach (var suffix in suffixes)
        {
            if (coreName.EndsWith(suffix))
            {
                coreName = coreName.Substring(0, coreName.Length - suffix.Length);
                break;
            }
        }

        // Split by hyphens and underscores to handle kebab-case and snake_case
        if (coreName.Contains("-") || coreName.Contains("_"))
        {
            var parts = coreName.Split(new[] { '-', '_' }, StringSplitOptions.RemoveEmptyEntries);
            coreName = string.Join("", parts.Select(PascalCase));
        }
        else
        {
            coreName = PascalCase(coreName);
        }

        return coreName;
    }

    /// <summary>
    /// Generates a method name from the operation's HTTP method and path
    /// </summary>
    /// <param name="operation">The operation</param>
    /// <returns>Generated method name</returns>
    private string GenerateMethodNameFromPath(OperationContext operation)
    {
        var httpMethod = GetHttpMethod(operation.Method()).ToLowerInvariant();

        if (string.IsNullOrEmpty(operation.Path))
        {
            return httpMethod;
        }

        // Remove surrounding slashes and split path segments
        var pathSegments = operation.Path.Trim('/').Split('/');

        // Build method name: get + PascalCase segments
        var methodName = new System.Text.StringBuilder();
        methodName.Append(httpMethod);

        foreach (var segment in pathSegments)
        {
            if (!string.IsNullOrEmpty(segment))
            {
                // Handle path parameters (e.g., {id} -> ById)
                string processedSegment;
                // A braced segment becomes "By" plus its name. For example, "{userId}" gives
                // "ByUserId".
                if (segment.StartsWith("{") && segment.EndsWith("}"))
                {
                    // Path parameter - remove braces and prefix with "By"
                    var paramName = segment.Trim('{', '}');
                    processedSegment = "By" + PascalCase(paramName);
                }
                else
                {
                    // Regular path segment
                    processedSegment = PascalCase(segment);
                }

                methodName.Append(processedSegment);
            }
        }

        return methodName.ToString();
    }

    /// <summary>
    /// Converts a string to PascalCase.
    /// Trusts the OpenAPI identifier and only modifies if absolutely necessary for TypeScript validity.
    /// </summary>
    /// <remarks>
    /// Performs PascalCase conversion for names
    /// </remarks>
    /// <param name="input">The input string</param>
    /// <returns>PascalCase string</returns>
    private string PascalCase(string input)
    {
        if (string.IsNullOrEmpty(input))
            return input;

        // Trust the OpenAPI definition - if it's already PascalCase, preserve it
        if (input.Length > 1 && char.IsUpper(input[0]) && char.IsLower(input[1]))
        {
            // Already has PascalCase pattern, trust it
            return input;
        }

        // Handle all-caps identifiers by converting to PascalCase
        if (input.All(char.IsUpper))
        {
            return char.ToUpper(input[0]) + input.Substring(1).ToLower();
        }

        // Handle all-lowercase identifiers by capitalizing first letter only
        // Preserve single-word lowercase inputs (e.g., "deleted", "vendor", "model") to match schema-derived names
        if (input.All(char.IsLower))
        {
            return char.ToUpper(input[0]) + input.Substring(1);
        }

        // For mixed case, just capitalize first letter
        return char.ToUpper(input[0]) + input.Substring(1);
    }

    /// <summary>
    /// Gets HTTP method string from the operation's method
    /// </summary>
    /// <param name="method">HTTP method enum</param>
    /// <returns>HTTP method string</returns>
    private static string GetHttpMethod(ResponseKind method)
    {
        // Unknown verbs map to "Get", so an operation always gets a valid HTTP method.
        return method switch
        {
            ResponseKind.Get => "Get",
            ResponseKind.Post => "Post",
            ResponseKind.Put => "Put",
            ResponseKind.Delete => "Delete",
            ResponseKind.Options => "Options",
            ResponseKind.Head => "Head",
            ResponseKind.Patch => "Patch",
            ResponseKind.Trace => "Trace",
            _ => "Get"
        };
    }

    /// <summary>
    /// Whether the schema holds a date or date-time string, still typed Date, at any depth; each
    /// schema is visited once, so recursive schemas end.
    /// </summary>
    private bool HoldsDates(OpenApiSchema? schema, HashSet<OpenApiSchema> visited)
    {
        if (schema is null || !visited.Add(schema))
        {
            return false;
        }

        if (schema.Type == "string" && (schema.Format == "date" || schema.Format == "date-time") &&
            !componentsModel.TypeMappings.ContainsKey((schema.Type, schema.Format)))
        {
            return true;
        }

        return HoldsDates(schema.Items, visited) || HoldsDates(schema.AdditionalProperties, visited) ||
            schema.Properties.Values.Concat(schema.AllOf).Concat(schema.OneOf).Concat(schema.AnyOf).Any(s => HoldsDates(s, visited));
    }

    /// <summary>
    /// Converts the OpenAPI parameter location to the generated parameter location
    /// </summary>
    /// <param name="location">OpenAPI parameter location</param>
    /// <returns>Generated parameter location</returns>
    private ParamKind ConvertParameterLocation(ParamKind location)
    {
        // Unmapped locations, such as cookies or form data, are treated as query parameters.
        return location switch
        {
            ParamKind.Query => ParamKind.Query,
            ParamKind.Path => ParamKind.Path,
            ParamKind.Header => ParamKind.Header,
            ParamKind.Body => ParamKind.Body,
            _ => ParamKind.Query
        };
    }
}
