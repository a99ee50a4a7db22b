/*
 * Turns each HTTP operation in a parsed OpenAPI document into an OperationContext that carries its
 * method, path, first tag, texts, parameters and response type. Parameters are collected in a
 * fixed order: path-item parameters, then operation parameters (which replace same-named earlier
 * ones), then a single "body" parameter. Every schema is resolved by ResolveSchema against the
 * shared ISchemaRegistry, and a context string such as "parameters/0" or
 * "responses/200/content/application~1json" selects the naming and fallback rules. Resolution
 * writes to the registry as it goes: it registers synthetic inline types, named array types and
 * entries for unresolved response references, and it flags reachable entries through MarkUsed.
 * Once the parameters are complete, DisambiguateNames gives each parameter a distinct variable
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using App.Documents;
using Microsoft.OpenApi.Models;
using ResponseKind = Codegen.Core.PropertyKind;
using ParamKind = Abstractions.ParamKind;

namespace App.OpenApi;

/// <summary>
/// The registry is read and written during BuildOperations, so the result of a call depends on
/// entries added by earlier calls and by earlier operations in the same call.
/// </summary>
internal class OperationBuilder : ISchemaListSource
{
    /// <summary>
    /// Schema lookups go through Find, by reference string, by schema object or by plain name;
    /// every call here catches KeyNotFoundException to treat a miss as "not found".
    /// </summary>
    private readonly ISchemaRegistry registry;
    /// <summary>
    /// Only MappedTypeName is used, which may replace a primitive type name based on the schema's
    /// type and format.
    /// </summary>
    private readonly Codegen.Core.FilterOptions options;

    public OperationBuilder(ISchemaRegistry registry, Codegen.Core.FilterOptions options)
    {
        this.registry = registry;
        this.options = options;
    }

    /// <summary>
    /// Returns one context per operation, in the enumeration order of Paths and then of each path
    /// item's Operations.
    /// </summary>
    public List<OperationContext> BuildOperations(OpenApiDocument document)
    {
        // A null document or a null Paths collection yields an empty list instead of an exception.
        if (document?.Paths == null)
            return new List<OperationContext>();

        List<OperationContext> operations = new List<OperationContext>();
        foreach (KeyValuePair<string, OpenApiPathItem> pathPair in document.Paths)
        {
            string path = pathPair.Key;
            OpenApiPathItem pathItem = pathPair.Value;
            foreach (KeyValuePair<OperationType, OpenApiOperation> operationPair in pathItem.Operations)
            {
                ResponseKind method = MapMethod(operationPair.Key);
                OpenApiOperation operation = operationPair.Value;
                string operationId = operation.OperationId;
                // An operation without an id gets a synthesized one; for GET "/users/{id}/posts"
                // the path becomes "users__id_posts" and the id becomes "get_users__id_posts".
                if (string.IsNullOrEmpty(operationId))
                {
                    string pathPart = path.Replace("{", "_").Replace("}", "").Replace("/", "_").Trim('_');
                    operationId = operationPair.Key.ToString().ToLowerInvariant() + "_" + pathPart;
                }

                OperationContext context = new OperationContext { OperationId = operationId };
                context.Method(method);
                context.Path = path;
                // Only the first tag counts; an operation without tags gets an empty ServiceTag.
                context.ServiceTag = operation.Tags?.FirstOrDefault()?.Name ?? "";
                context.Summary(operation.Summary ?? "");
                context.Description(operation.Description ?? "");
                context.Operation(operation);
                // One counter numbers both path-level and operation-level parameters, so each gets
                // its own "parameters/{index}" context; a replacing parameter takes a fresh index
                // and does not reuse the index of the one it replaces.
                int parameterIndex = 0;
                // Path-item parameters are added first so that operation parameters can replace
                // them below.
                if (pathItem.Parameters != null)
                    foreach (OpenApiParameter pathParameter in pathItem.Parameters)
                    {
                        ApiParameter parameter = CreateParameter(pathParameter, path, operationPair.Key, parameterIndex++);
                        context.Parameters().Add(parameter);
                    }

                if (operation.Parameters != null)
                    for (int index = 0; index < operation.Parameters.Count; ++index)
                    {
                        OpenApiParameter operationParameter = operation.Parameters[index];
                        // Matching uses Name alone, so a parameter with the same name in another
                        // location is still replaced; the replacement goes to the end of the list
                        // and does not take the removed entry's position.
                        ApiParameter existing = context.Parameters().FirstOrDefault(p => p.Name == operationParameter.Name);
                        if (existing != null)
                            context.Parameters().Remove(existing);
                        ApiParameter parameter = CreateParameter(operationParameter, path, operationPair.Key, parameterIndex++);
                        context.Parameters().Add(parameter);
                    }

                // The body parameter is appended after the name-based replacement, so a parameter
                // that is itself named "body" is never replaced by it.
                if (operation.RequestBody != null)
                {
                    List<ApiParameter> bodyParameters =
                        CreateBodyParameters(operation.RequestBody, path, operationPair.Key);
                    context.Parameters().AddRange(bodyParameters);
                }

                // The response is resolved before disambiguation, which changes only parameter
                // VariableName values.
                context.Response(BuildResponse(operation, path, operationPair.Key));
                DisambiguateNames(context.Parameters());
                operations.Add(context);
            }
        }

        return operations;
    }

    /// <summary>
    /// Each OperationType maps to the ResponseKind member of the same name; any value not listed
    /// falls back to Get.
    /// </summary>
    private ResponseKind MapMethod(OperationType operationType)
    {
        switch (operationType)
        {
            case OperationType.Get:
                return ResponseKind.Get;
            case OperationType.Post:
                return ResponseKind.Post;
            case OperationType.Put:
                return ResponseKind.Put;
            case OperationType.Delete:
                return ResponseKind.Delete;
            case OperationType.Patch:
                return ResponseKind.Patch;
            case OperationType.Head:
                return ResponseKind.Head;
            case OperationType.Options:
                return ResponseKind.Options;
            case OperationType.Trace:
                return ResponseKind.Trace;
            default:
                return ResponseKind.Get;
        }
    }

    /// <summary>
    /// Takes the schema from Schema first, then from the first Content entry, then builds a string
    /// schema for an unresolved reference, and throws InvalidOperationException only when none of
    /// these gives one.
    /// </summary>
    private ApiParameter CreateParameter(OpenApiParameter parameter, string path, OperationType operationType, int index)
    {
        OpenApiSchema schema = parameter.Schema;
        if (schema == null && parameter.Content != null && parameter.Content.Count > 0)
        {
            // Only the first media type in the Content enumeration is considered; the other
            // entries are ignored.
            KeyValuePair<string, OpenApiMediaType> media = parameter.Content.FirstOrDefault();
            if (media.Value?.Schema != null)
                schema = media.Value.Schema;
        }

        // A parameter that is still a bare reference is typed as a string, and its description
        // records the reference it came from.
        if (schema == null && parameter.Reference != null)
            schema = new OpenApiSchema()
            {
                Type = "string",
                Description = "Synthetic schema for unresolved parameter reference: " +
                              (parameter.Reference.ReferenceV3 ?? parameter.Reference.Id)
            };
        if (schema == null)
            throw new InvalidOperationException(
                $"Parameter '{parameter.Name}' at path '{path}' operation '{operationType}' has no schema. " +
                "All parameters must have a schema that defines their type (either directly or via content). This often happens with parameter references that haven't been properly resolved.");
        // The "parameters/" prefix directs ResolveSchema to its free-form "any" fallback and
        // BuildArrayTypeName to its per-parameter naming.
        string context = $"parameters/{index}";
        ParameterDetails details = ResolveSchema(schema, path, operationType, context);
        // Only the stored name is cleaned; for example "{ user\nid }" becomes "user id". Schema
        // resolution still uses the raw schema.
        string name = CleanName(parameter.Name);
        ApiParameter result = new ApiParameter();
        result.Name = name;
        result.Location = MapLocation(parameter.In);
        result.IsRequired = parameter.Required;
        result.ReturnTypeAndSchema = details;
        result.Description = parameter.Description ?? "";
        result.Schema = schema;
        return result;
    }

    /// <summary>
    /// Both a missing location and an unrecognized one are treated as Query.
    /// </summary>
    private ParamKind MapLocation(ParameterLocation? location)
    {
        if (location.HasValue)
        {
            switch (location.GetValueOrDefault())
            {
                case ParameterLocation.Query:
                    return ParamKind.Query;
                case ParameterLocation.Header:
                    return ParamKind.Header;
                case ParameterLocation.Path:
                    return ParamKind.Path;
                case ParameterLocation.Cookie:
                    return ParamKind.Cookie;
            }
        }

        return ParamKind.Query;
    }

    /// <summary>
    /// Always returns exactly one parameter named "body". With content it uses the
    /// "application/json" entry if present and otherwise the first entry; without content it uses a
    /// new empty schema.
    /// </summary>
    private List<ApiParameter> CreateBodyParameters(OpenApiRequestBody requestBody, string path,
        OperationType operationType)
    {
        List<ApiParameter> parameters = new List<ApiParameter>();
        if (requestBody.Content != null && requestBody.Content.Count > 0)
        {
            KeyValuePair<string, OpenApiMediaType> media =
                requestBody.Content.FirstOrDefault(c => c.Key == "application/json");
            // When no "application/json" key exists, FirstOrDefault returns a default pair whose
            // Value is null, which triggers the fallback.
            if (media.Value == null)
                media = requestBody.Content.First();
            OpenApiMediaType mediaType = media.Value;
            // Slashes are escaped as "~1" in the JSON Pointer style, so "application/json" gives
            // the context "requestBody/content/application~1json".
            string mediaKey = media.Key.Replace("/", "~1");
            ParameterDetails details = ResolveSchema(mediaType.Schema, path, operationType, "requestBody/content/" + mediaKey);
            ApiParameter body = new ApiParameter();
            body.Name = "body";
            body.Location = ParamKind.Body;
            body.IsRequired = requestBody.Required;
            body.ReturnTypeAndSchema = details;
            body.Description = requestBody.Description ?? "";
            body.Schema = mediaType.Schema;
            parameters.Add(body);
        }
        else
        {
            // The context is the bare "requestBody", which misses the "requestBody/" array
            // shortcut in ResolveSchema. Unless the registry matches the empty schema, resolution
            // ends in a synthetic entry; POST "/users" gives "PostUsersRequest".
            OpenApiSchema emptySchema = new OpenApiSchema();
            ParameterDetails details = ResolveSchema(emptySchema, path, operationType, "requestBody");
            ApiParameter body = new ApiParameter();
            body.Name = "body";
            body.Location = ParamKind.Body;
            body.IsRequired = requestBody.Required;
            body.ReturnTypeAndSchema = details;
            body.Description = requestBody.Description ?? "";
            body.Schema = emptySchema;
            parameters.Add(body);
        }

        return parameters;
    }

    /// <summary>
    /// Uses the first response whose status key starts with "2", such as "200", "201" or "2XX".
    /// When no such key exists, the default pair has a null Value and the result is an empty
    /// response.
    /// </summary>
    private ParameterHolder BuildResponse(OpenApiOperation operation, string path, OperationType operationType)
    {
        ParameterHolder holder = new ParameterHolder();
        if (operation.Responses != null && operation.Responses.Any())
        {
            KeyValuePair<string, OpenApiResponse> response =
                operation.Responses.FirstOrDefault(r => r.Key.StartsWith("2"));
            // With content, only the first media type is resolved, under a context such as
            // "responses/200/content/application~1json".
            if (response.Value?.Content != null && response.Value.Content.Any())
            {
                KeyValuePair<string, OpenApiMediaType> media = response.Value.Content.First();
                string mediaKey = media.Key.Replace("/", "~1");
                string statusCode = response.Key;
                holder.Details = ResolveSchema(media.Value.Schema, path, operationType,
                    "responses/" + statusCode + "/content/" + mediaKey);
            }
            else if (response.Value?.Reference != null)
            {
                // A response without content but with a reference is resolved by looking up the
                // reference string in the registry.
                string reference = response.Value.Reference.ReferenceV3 ?? response.Value.Reference.Id;
                if (!string.IsNullOrEmpty(reference))
                {
                    try
                    {
                        // A registry hit becomes the response type directly and is flagged,
                        // together with everything reachable from it.
                        PathEntry entry = this.registry.Find(reference);
                        ParameterDetails details = new ParameterDetails();
                        details.DataType = entry;
                        details.Name = entry.Name;
                        details.IsEmpty = false;
                        holder.Details = details;
                        MarkUsed(entry);
                    }
                    catch (KeyNotFoundException)
                    {
                        // On a miss, a name ending in "CollectionResponse" gets a synthesized
                        // collection type; "UserCollectionResponse" gives the item name "User",
                        // looked up as "#/components/schemas/User".
                        string simpleName = NameHelper.ExtractName(reference);
                        if (simpleName.EndsWith("CollectionResponse"))
                        {
                            string itemName = simpleName.Substring(0, simpleName.Length - "CollectionResponse".Length);
                            // The item entry stays null when "User" is not registered; the "value"
                            // section then carries only the item name.
                            PathEntry itemEntry = null;
                            try
                            {
                                itemEntry = this.registry.Find("#/components/schemas/" + itemName);
                            }
                            catch (KeyNotFoundException)
                            {
                            }

                            PathEntry collectionEntry = new PathEntry();
                            collectionEntry.Name = simpleName;
                            collectionEntry.FullReference = reference;
                            collectionEntry.Info = SchemaKind.Object;
                            // The collection is an Object entry whose single "value" section is an
                            // array of the item type, with one alias to the pagination base
                            // schema.
                            Document collectionDocument = new Document();
                            collectionDocument.Aliases = new List<string>()
                            {
                                "#/components/schemas/BaseCollectionPaginationCountResponse"
                            };
                            Dictionary<string, Section> sections = new Dictionary<string, Section>();
                            Section valueSection = new Section();
                            valueSection.IsArray = true;
                            valueSection.ItemTypeName = itemName;
                            valueSection.ItemType = itemEntry;
                            valueSection.Name = itemName + "[]";
                            sections["value"] = valueSection;
                            collectionDocument.Sections = sections;
                            collectionEntry.ObjectInfo = collectionDocument;
                            // Storing the entry under the full reference makes later lookups of
                            // the same reference find it instead of rebuilding it.
                            this.registry.All()[reference] = collectionEntry;
                            ParameterDetails details = new ParameterDetails();
                            details.DataType = collectionEntry;
                            details.Name = simpleName;
                            details.IsEmpty = false;
                            holder.Details = details;
                        }
                        else
                        {
                            // Any other unresolved reference becomes an untyped Any entry, stored
                            // under its reference so that later lookups reuse it.
                            PathEntry anyEntry = new PathEntry();
                            anyEntry.Name = simpleName;
                            anyEntry.FullReference = reference;
                            anyEntry.Info = SchemaKind.Any;
                            this.registry.All()[reference] = anyEntry;
                            ParameterDetails details = new ParameterDetails();
                            details.DataType = anyEntry;
                            details.Name = simpleName;
                            details.IsEmpty = false;
                            holder.Details = details;
                            MarkUsed(anyEntry);
                        }
                    }
                }
                else
                {
                    // An empty reference string gives an empty response in the same way as a
                    // missing response.
                    ParameterDetails empty = new ParameterDetails();
                    empty.IsEmpty = true;
                    holder.Details = empty;
                }
            }
            else
            {
                ParameterDetails empty = new ParameterDetails();
                empty.IsEmpty = true;
                holder.Details = empty;
            }
        }
        else
        {
            ParameterDetails empty = new ParameterDetails();
            empty.IsEmpty = true;
            holder.Details = empty;
        }

        return holder;
    }

    /// <summary>
    /// Returns a description of a schema's type, or an empty one for a null schema. It tries
    /// registry matches by reference, by schema and by title; then primitive or mapped type names,
    /// then the title, then a free-form "any" for parameters, then a registered synthetic type.
    /// Arrays with no registry entry are then typed from their items.
    /// </summary>
    private ParameterDetails ResolveSchema(OpenApiSchema schema, string path, OperationType operationType, string context)
    {
        if (schema == null)
        {
            ParameterDetails empty = new ParameterDetails();
            empty.IsEmpty = true;
            return empty;
        }

        ParameterDetails details = new ParameterDetails();
        details.Schema = schema;
        details.Description = schema.Description ?? "";
        // Nullable is copied into IsNullable here; IsArray is set separately below for array
        // results.
        details.IsNullable = schema.Nullable;
        PathEntry entry;
        // The shortcut below applies only to request body and response contexts, whether at the
        // top level or nested.
        if (context.StartsWith("responses/") || context.Contains("/responses/") || context.StartsWith("requestBody/") ||
            context.Contains("/requestBody/"))
        {
            // An array of referenced items returns early with the item entry as DataType and
            // IsArray set. This skips the lookups and array naming below, so no array type is
            // registered for it.
            if (schema.Type == "array" && schema.Items?.Reference != null)
            {
                details.IsArray = true;
                string itemReference = schema.Items.Reference.ReferenceV3;
                try
                {
                    PathEntry itemEntry = this.registry.Find(itemReference);
                    details.DataType = itemEntry;
                    details.Name = itemEntry.Name;
                    details.ItemTypeName = itemEntry.Name;
                    details.ItemType = itemEntry;
                    MarkUsed(itemEntry);
                }
                catch (KeyNotFoundException)
                {
                    // On a miss only the name is kept, with the "#/components/schemas/" prefix
                    // removed ("#/components/schemas/Pet" gives "Pet"), and DataType stays null.
                    string itemName = itemReference.StartsWith("#/components/schemas/") ? itemReference.Substring("#/components/schemas/".Length) : itemReference;
                    details.Name = itemName;
                    details.ItemTypeName = itemName;
                }

                return details;
            }
        }

        entry = null;
        // A referenced schema is first matched by its reference string; a miss is not an error and
        // falls through to the next lookups.
        if (schema.Reference != null)
        {
            try
            {
                string reference = schema.Reference.ReferenceV3;
                entry = this.registry.Find(reference);
                if (entry != null)
                    MarkUsed(entry);
            }
            catch (KeyNotFoundException)
            {
            }
        }

        // When no entry was found by reference, the schema object itself is looked up, and then
        // its title when the title is not empty.
        if (entry == null)
        {
            try
            {
                entry = this.registry.Find(schema);
            }
            catch (KeyNotFoundException)
            {
                if (!string.IsNullOrEmpty(schema.Title))
                {
                    try
                    {
                        entry = this.registry.Find(schema.Title);
                    }
                    catch (KeyNotFoundException)
                    {
                    }
                }
            }
        }

        if (entry != null)
        {
            details.DataType = entry;
            details.Name = entry.Name;
            // For a registered array type, the item type is copied from the entry's
            // ArrayInfo.Condition when one is present.
            if (entry.Info == SchemaKind.Array)
            {
                details.IsArray = true;
                if (entry.ArrayInfo != null && entry.ArrayInfo.Condition != null)
                {
                    details.ItemTypeName = entry.ArrayInfo.Condition.Name;
                    details.ItemType = entry.ArrayInfo.Condition;
                }
            }
        }
        else if (!string.IsNullOrEmpty(schema.Type))
        {
            // Type names such as "array" are not primitive, so Name becomes "array" with no
            // DataType until the array block below replaces both.
            details.Name = schema.Type;
            if (this.IsPrimitive(schema.Type))
                details.DataType = this.FindPrimitive(schema.Type);
            // A type mapping for the type and format replaces the primitive.
            string mapped = this.options.MappedTypeName(schema.Type, schema.Format);
            if (mapped != null)
            {
                details.Name = mapped;
                // FindPrimitive returns null for a mapped name that is neither registered nor one
                // of the six primitive names, so DataType can end up null here.
                details.DataType = this.FindPrimitive(details.Name);
            }
        }
        else if (!string.IsNullOrEmpty(schema.Title))
        {
            // A titled schema without a type is looked up first by title and then by schema
            // object; DataType stays null if both lookups miss.
            details.Name = schema.Title;
            try
            {
                details.DataType = this.registry.Find(schema.Title);
            }
            catch (KeyNotFoundException)
            {
                try
                {
                    details.DataType = this.registry.Find(schema);
                }
                catch (KeyNotFoundException)
                {
                    details.DataType = null;
                }
            }
        }
        else if (context.StartsWith("parameters/"))
        {
            // Parameters with no type, title or match get a fresh, unregistered free-form entry
            // named "any" for each call.
            PathEntry freeForm = new PathEntry();
            freeForm.Name = "FreeForm";
            freeForm.FullReference = "#/freeform/any";
            freeForm.Info = SchemaKind.InlineObject;
            TreeNode node = new TreeNode();
            node.FreeFormKind = ServiceKind.Unknown;
            node.Description = "Any type allowed";
            node.UseDirectValue = true;
            freeForm.FreeFormInfo = node;
            freeForm.Scope = HttpMethodKind.Property;
            freeForm.IsUsed = true;
            details.Name = "any";
            details.DataType = freeForm;
        }
        else
        {
            // Any other schema left undescribed gets a synthetic type registered under
            // "#/synthetic/" plus a name built from the method, the resource and the context.
            string syntheticName = this.BuildSyntheticName(path, operationType, context);
            PathEntry synthetic = new PathEntry();
            synthetic.Name = syntheticName;
            synthetic.FullReference = "#/synthetic/" + syntheticName;
            synthetic.Info = SchemaKind.InlineObject;
            TreeNode node = new TreeNode();
            node.FreeFormKind = ServiceKind.Unknown;
            node.Description = "Schema not defined in OpenAPI specification";
            node.UseDirectValue = true;
            synthetic.FreeFormInfo = node;
            synthetic.Scope = HttpMethodKind.Property;
            synthetic.IsUsed = true;
            // The synthetic entry is stored twice, once straight into All() and once through
            // Register, both keyed by its "#/synthetic/" full reference.
            this.registry.All()[synthetic.FullReference] = synthetic;
            this.registry.Register(synthetic.FullReference, synthetic, null);
            details.Name = syntheticName;
            details.DataType = synthetic;
        }

        // Arrays that did not match a registry entry are typed from their items, and an array
        // without an items schema throws InvalidOperationException.
        if (schema.Type == "array" && entry == null)
        {
            details.IsArray = true;
            if (schema.Items == null)
                throw new InvalidOperationException($"Array at path '{path}/{context}' has no items schema. Arrays must specify the type of their items in OpenAPI schema.");
            bool isParameter = context.StartsWith("parameters/");
            bool isProperty = context.Contains("/properties/");
            bool isResponseProperty = context.StartsWith("responses/") && context.Contains("/properties/");
            // Items are resolved recursively with "/items" appended to the context, so nested
            // arrays produce contexts such as "parameters/0/items".
            ParameterDetails itemDetails = this.ResolveSchema(schema.Items, path, operationType, context + "/items");
            string itemSchemaRef = itemDetails.Name;
            // The item name and type are set here whenever the context is a parameter context or
            // contains "/properties/"; a null item DataType falls back to FindPrimitive.
            if ((isParameter && this.IsPrimitive(itemSchemaRef)) | isParameter | isProperty | isResponseProperty)
            {
                details.ItemTypeName = itemSchemaRef;
                details.ItemType = itemDetails.DataType ?? this.FindPrimitive(itemSchemaRef);
            }
            // For referenced items, the full reference replaces the resolved name for naming,
            // built from Id when ReferenceV3 is null.
            if (schema.Items.Reference != null)
                itemSchemaRef = schema.Items.Reference.ReferenceV3 ?? "#/components/schemas/" + schema.Items.Reference.Id;
            string mappedArrayName = this.BuildArrayTypeName(path, context, itemSchemaRef);
            // A null name occurs only for a top-level response array of boolean, string, number or
            // integer items. Such an array gets an inline "Array<string>"-style entry that is
            // never registered; every other case gets a named type from the registry.
            if (mappedArrayName == null)
            {
                 details.ItemTypeName = itemSchemaRef;
                 details.ItemType = itemDetails.DataType;
                 ValidationRule rule = new ValidationRule();
                 rule.ItemTypeName = itemSchemaRef;
                 rule.IsNullable = schema.Nullable;
                 rule.MinItems = schema.MinItems;
                 rule.MaxItems = schema.MaxItems;
                 rule.UniqueItems = schema.UniqueItems;
                 rule.Condition = itemDetails.DataType;
                 PathEntry arrayEntry = new PathEntry();
                 arrayEntry.Name = $"Array<{itemSchemaRef}>";
                 arrayEntry.Info = SchemaKind.Array;
                 arrayEntry.ArrayInfo = rule;
                 arrayEntry.Scope = HttpMethodKind.Property;
                 details.DataType = arrayEntry;
                 details.Name = arrayEntry.Name;
            }
            else
            {
                 PathEntry mappedType = this.GetOrCreateArrayType(mappedArrayName, schema, itemSchemaRef);
                 details.DataType = mappedType;
                 details.Name = mappedType.Name;
            }
        }
        else if (entry != null && entry.Info == SchemaKind.Array)
            details.IsArray = true;

        return details;
    }

    /// <summary>
    /// Derives the name of an array type from the context and the item name. For example, a string
    /// array at "parameters/0" on "/users/{id}" gives "id_parameters_0_stringArray", and the
    /// context "requestBody/content/application~1json" gives "requestBody_stringArray".
    /// </summary>
    private string BuildArrayTypeName(string path, string context, string itemName)
    {
        string result;
        if (!string.IsNullOrEmpty(context))
        {
            string[] segments = context.Split('/', '~');
            int parameterIndex;
            if (segments.Length >= 2 && segments[0] == "parameters" && int.TryParse(segments[1], out parameterIndex))
            {
                // Only the literal "{0}" is skipped, so a template segment like "{id}" can be
                // chosen, with its braces stripped below.
                string lastSegment = path.Split('/').LastOrDefault(s => !string.IsNullOrEmpty(s) && s != "{0}");
                if (string.IsNullOrEmpty(lastSegment))
                    lastSegment = "items";
                string segmentName = Regex.Replace(lastSegment ?? "", "[^\\w]", "");
                if (!string.IsNullOrEmpty(segmentName) && char.IsDigit(segmentName[0]))
                    segmentName = "param_" + segmentName;
                string itemPart = Regex.Replace(itemName ?? "Item", "[^\\w]", "");
                result = segmentName + "_" + segments[0] + "_" + segments[1] + "_" + itemPart + "Array";
            }
            else
            {
                // Splitting on '~' also separates the "~1" escape, so "application~1json" yields
                // "application" and "1json", which are both skipped.
                string nameSegment = segments.LastOrDefault(s =>
                    !string.IsNullOrEmpty(s) && !char.IsDigit(s[0]) && s != "application" && s != "json" &&
                    s != "xml" && s != "content");
                // A top-level response context reduces to "responses"; object item names such as
                // "#/components/schemas/Pet" then become "componentsschemasPetArray".
                if (string.IsNullOrEmpty(nameSegment) || nameSegment == "responses")
                {
                    string itemPart = Regex.Replace(itemName ?? "Item", "[^\\w]", "");
                    result = !(itemName == "boolean" || itemName == "string" || itemName == "number" || itemName == "integer")
                        ? itemPart + "Array"
                        : null;
                }
                else
                {
                    string segmentName = Regex.Replace(nameSegment, "[^\\w]", "");
                    if (!string.IsNullOrEmpty(segmentName) && !char.IsDigit(segmentName[0]))
                    {
                        string itemPart = Regex.Replace(itemName ?? "Item", "[^\\w]", "");
                        result = segmentName + "_" + itemPart + "Array";
                    }
                    else
                        result = this.BuildUniqueArrayName(itemName);
                }
            }
        }
        else
            result = this.BuildUniqueArrayName(itemName);

        // A name cannot start with a digit, so one that does gets a leading underscore.
        if (!string.IsNullOrEmpty(result) && char.IsDigit(result[0]))
            result = "_" + result;
        return result;
    }

    /// <summary>
    /// Builds names such as "GetPostsResponse404" for GET "/users/{id}/posts" at
    /// "responses/404/content/application~1json". The resource is the last segment that is not a
    /// template, and it falls back to "Resource" for "/".
    /// </summary>
    private string BuildSyntheticName(string path, OperationType operationType, string context)
    {
        string method = operationType.ToString();
        string resource = path.Split('/').Where(s => !string.IsNullOrEmpty(s) && !s.StartsWith("{")).ToList().LastOrDefault() ?? "Resource";
        if (!string.IsNullOrEmpty(resource) && char.IsLower(resource[0]))
            resource = char.ToUpper(resource[0]).ToString() + resource.Substring(1);
        // The request body check comes first, so a context containing both "requestBody" and
        // "responses" is named as a request.
        if (context.Contains("requestBody"))
            return method + resource + "Request";
        if (context.Contains("responses"))
        {
            Match match = Regex.Match(context, "responses/(\\d+)");
            if (match.Success)
            {
                string statusCode = match.Groups[1].Value;
                return method + resource + "Response" + statusCode;
            }

            return method + resource + "Response";
        }

        if (context.Contains("parameters"))
            return method + resource + "Parameters";
        return method + resource + "Schema";
    }

    /// <summary>
    /// Appends the first eight hex digits of a new GUID, so "Pet" becomes "PetArray_" plus eight
    /// hex digits. Each call gives a different name, including between runs.
    /// </summary>
    private string BuildUniqueArrayName(string itemName)
    {
        string name = Regex.Replace(string.IsNullOrEmpty(itemName) ? "Item" : itemName, "[^\\w]", "");
        if (!string.IsNullOrEmpty(name) && char.IsDigit(name[0]))
            name = "_" + name;
        return name + "Array_" + Guid.NewGuid().ToString("N").Substring(0, 8);
    }

    /// <summary>
    /// Returns a registered array type by its full name, or by its simple name when the entry is an
    /// array of the same item name; otherwise it creates the type and registers it under arrayName.
    /// An empty item name throws InvalidOperationException.
    /// </summary>
    private PathEntry GetOrCreateArrayType(string arrayName, OpenApiSchema schema, string itemName)
    {
        if (string.IsNullOrEmpty(itemName))
            throw new InvalidOperationException(
                $"Array type '{arrayName}' has no item type information. Arrays must specify the type of their items in OpenAPI schema.");
        ValidationRule rule;
        PathEntry itemEntry;
        string typeName;
        PathEntry arrayEntry;
        try
        {
            return this.registry.Find(arrayName);
        }
        catch (KeyNotFoundException)
        {
            string simpleName = NameHelper.ExtractName(arrayName);
            try
            {
                PathEntry existing = this.registry.Find(simpleName);
                if (existing.Info == SchemaKind.Array && existing.ArrayInfo?.ItemTypeName == itemName)
                    return existing;
            }
            catch (KeyNotFoundException)
            {
            }
        }

        rule = new ValidationRule();
        rule.ItemTypeName = itemName;
        rule.IsNullable = schema.Nullable;
        rule.MinItems = schema.MinItems;
        rule.MaxItems = schema.MaxItems;
        rule.UniqueItems = schema.UniqueItems;
        itemEntry = null;
        // Primitive items must already be registered, because FindPrimitive throws otherwise;
        // other items are looked up as given and stay null on a miss.
        if (this.IsPrimitive(itemName))
        {
            itemEntry = this.FindPrimitive(itemName);
        }
        else
        {
            try
            {
                itemEntry = this.registry.Find(itemName);
                MarkUsed(itemEntry);
            }
            catch (KeyNotFoundException)
            {
            }
        }

        rule.Condition = itemEntry;
        // The stored Name is the simple form of arrayName with a leading-digit guard, while
        // FullReference keeps arrayName unchanged.
        typeName = NameHelper.ExtractName(arrayName);
        if (!string.IsNullOrEmpty(typeName) && char.IsDigit(typeName[0]))
            typeName = "_" + typeName;
        arrayEntry = new PathEntry();
        arrayEntry.Name = typeName;
        arrayEntry.FullReference = arrayName;
        arrayEntry.Info = SchemaKind.Array;
        arrayEntry.ArrayInfo = rule;
        arrayEntry.Scope = HttpMethodKind.Property;
        this.registry.Register(arrayName, arrayEntry, schema);
        return arrayEntry;
    }

    /// <summary>
    /// These are the JSON Schema type names other than "array", including "object" and "null".
    /// </summary>
    private bool IsPrimitive(string typeName)
    {
        return typeName == "string" || typeName == "integer" || typeName == "number" || typeName == "boolean" || typeName == "object" ||
               typeName == "null";
    }

    /// <summary>
    /// Returns the registered entry and flags it as used. A miss throws for the six primitive
    /// names, which are required to be registered, and returns null for any other name.
    /// </summary>
    private PathEntry FindPrimitive(string typeName)
    {
        if (string.IsNullOrEmpty(typeName))
            return null;
        try
        {
            PathEntry entry = this.registry.Find(typeName);
            this.MarkUsed(entry);
            return entry;
        }
        catch (KeyNotFoundException)
        {
            if (this.IsPrimitive(typeName))
                throw new InvalidOperationException("Primitive type '" + typeName +
                                                    "' not found in registry. All primitive types should be registered during Phase 1 discovery.");
        }

        return null;
    }

    /// <summary>
    /// Flags an entry and everything reachable from it: object section types, the array item type
    /// and an Any entry's target type. Setting the flag before recursing stops cycles, and an entry
    /// that is already flagged is not walked again.
    /// </summary>
    private void MarkUsed(PathEntry entry)
    {
        if (entry == null || entry.IsUsed)
            return;
        entry.IsUsed = true;
        switch (entry.Info)
        {
            case SchemaKind.Object:
                if (entry.ObjectInfo?.Sections != null)
                {
                    foreach (Section section in entry.ObjectInfo.Sections.Values)
                    {
                        if (section.ResolvedType != null)
                            this.MarkUsed(section.ResolvedType);
                        if (section.ItemType != null)
                            this.MarkUsed(section.ItemType);
                    }
                }

                break;
            case SchemaKind.Array:
                if (entry.ArrayInfo?.Condition != null)
                    this.MarkUsed(entry.ArrayInfo.Condition);
                break;
            case SchemaKind.Any:
                if (entry.ReferenceInfo?.TargetType != null)
                    this.MarkUsed(entry.ReferenceInfo.TargetType);
                break;
        }
    }

    /// <summary>
    /// Groups parameters by camel-cased name and sorts each group of two or more by location
    /// priority. The first parameter in each group keeps its VariableName and the others get new
    /// ones; OrderBy is stable, so parameters with equal priority keep their list order.
    /// </summary>
    private void DisambiguateNames(List<ApiParameter> parameters)
    {
        if (parameters == null || parameters.Count < 2)
            return;
        foreach (IGrouping<string, ApiParameter> group in parameters
                     .GroupBy(p => this.GetCamelName(p))
                     .Where(g => g.Count() > 1)
                     .ToList())
        {
            // For example, path "userId" and query "user_id" both become "userId"; the path
            // parameter ranks first and the query parameter becomes "userIdQuery".
            List<ApiParameter> ordered = group.ToList().OrderBy(p => this.GetPriority(p)).ToList();
            for (int index = 1; index < ordered.Count; ++index)
            {
                ApiParameter parameter = ordered[index];
                // When the description mentions "@" plus the name, the prefix depends on the name:
                // for example "userId" becomes "targetUserId", and a name without "user" or "id"
                // gets an "fn" prefix.
                if (parameter.Description != null && parameter.Description.Contains("@" + parameter.Name))
                {
                    string name = this.ToCamelCase(parameter.Name);
                    if (name.ToLower().Contains("user") || name.ToLower().Contains("id"))
                        parameter.VariableName = $"target{char.ToUpper(name[0])}{name.Substring(1)}";
                    else
                        parameter.VariableName = $"fn{char.ToUpper(name[0])}{name.Substring(1)}";
                }
                else
                {
                    string suffix = this.GetLocationSuffix(parameter.Location);
                    string name = this.ToCamelCase(parameter.Name);
                    parameter.VariableName = name + suffix;
                }
            }
        }
    }

    /// <summary>
    /// Joins the lines of a name with spaces, collapses runs of whitespace, removes braces and
    /// trims the result; a null or empty name is returned as is.
    /// </summary>
    private string CleanName(string name)
    {
        if (string.IsNullOrEmpty(name))
            return name;
        string singleLine = name.Replace("\n", " ").Replace("\r", " ");
        string collapsed = Regex.Replace(singleLine, "\\s+", " ");
        string withoutBraces = collapsed.Replace("{", "").Replace("}", "");
        string trimmed = withoutBraces.Trim();
        return trimmed;
    }

    /// <summary>
    /// Removes a trailing "[]" and splits on '-', '_' and ' ', so "X-Request-ID" becomes
    /// "xRequestId". A name without separators only has its first letter lowered ("PageSize"
    /// becomes "pageSize"), and a name made only of separators is returned unchanged.
    /// </summary>
    private string ToCamelCase(string name)
    {
        if (string.IsNullOrEmpty(name))
            return name;
        if (name.EndsWith("[]"))
            name = name.Substring(0, name.Length - 2);
        if (name.Contains('-') || name.Contains('_') || name.Contains(' '))
        {
            string[] parts = name.Split(new char[3] {'-', '_', ' '}, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return name;
            string result = parts[0].ToLowerInvariant();
            for (int index = 1; index < parts.Length; ++index)
            {
                if (!string.IsNullOrEmpty(parts[index]))
                    result = result + char.ToUpper(parts[index][0]).ToString() +
                             parts[index].Substring(1).ToLowerInvariant();
            }

            return result;
        }

        if (name.Length > 0 && char.IsUpper(name[0]))
            return char.ToLower(name[0]).ToString() + name.Substring(1);
        return name;
    }

    /// <summary>
    /// Lower values win when names collide: Path, then Body, Query, Header and Cookie, with any
    /// other location last.
    /// </summary>
    private int GetLocationPriority(ParamKind location)
    {
        switch (location)
        {
            case ParamKind.Path:
                return 0;
            case ParamKind.Body:
                return 1;
            case ParamKind.Query:
                return 2;
            case ParamKind.Header:
                return 3;
            case ParamKind.Cookie:
                return 4;
            default:
                return 5;
        }
    }

    /// <summary>
    /// The suffix added to a colliding parameter's camel-cased name; unknown locations get "Param".
    /// </summary>
    private string GetLocationSuffix(ParamKind location)
    {
        switch (location)
        {
            case ParamKind.Query:
                return "Query";
            case ParamKind.Header:
                return "Header";
            case ParamKind.Body:
                return "Body";
            case ParamKind.Cookie:
                return "Cookie";
            case ParamKind.Path:
                return "Path";
            default:
                return "Param";
        }
    }

    private string GetCamelName(ApiParameter parameter) => this.ToCamelCase(parameter.Name);

    private int GetPriority(ApiParameter parameter) => this.GetLocationPriority(parameter.Location);
}
