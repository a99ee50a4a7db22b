/*
 * Turns an enum schema into a PathEntry and registers it under its key with the schema registry,
 * but only once the type mapper has classed the schema as SchemaKind.StringEnum. AssignSchema
 * picks one builder from the declared type, or, when no type is declared, from whether every enum
 * value is of one kind. Each builder first validates the values, converts them to strings and
 * registers an entry whose EnumKind tells string, number, boolean or mixed apart. Every entry
 * keeps Info set to StringEnum whatever the value kind.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using App.Documents;
using Codegen.Core;
using Microsoft.OpenApi.Models;

namespace Codegen.Angular;

internal class EnumSchemaHandler : SimpleExtractor
{
    readonly ISchemaRegistry schemaManager;
    readonly ISchemaTypeMapper schemaInformation;

    public EnumSchemaHandler(ISchemaRegistry schemaManager, ISchemaTypeMapper schemaInformation)
    {
        this.schemaManager = schemaManager;
        this.schemaInformation = schemaInformation;
    }

    /// <summary>
    /// Returns without registering for any schema the mapper does not class as StringEnum. Branch
    /// order matters when no type is declared: an all-integer enum such as [1, 2] is taken as
    /// integer before the number check, and [1, 2.5] fails both the integer and the number check,
    /// which accept no mix, so it lands in the mixed branch. An untyped schema with no enum values
    /// also reaches the mixed branch, where validation throws.
    /// </summary>
    public void AssignSchema(string key, OpenApiSchema schema)
    {
        if (this.schemaInformation.DetermineKind(schema) != SchemaKind.StringEnum)
        {
            return;
        }

        // A declared type wins over the values, so a schema typed string whose list also holds 1
        // still builds a string enum.
        if (schema.Type == "string" || (schema.Type == null && IsAllStringEnum(schema)))
        {
            CreateStringEnum(schema, key);
        }
        else if (schema.Type == "integer" || (schema.Type == null && IsAllIntegerEnum(schema)))
        {
            CreateIntegerEnum(schema, key);
        }
        else if (schema.Type == "number" || (schema.Type == null && IsAllNumberEnum(schema)))
        {
            CreateNumberEnum(schema, key);
        }
        else if (schema.Type == "boolean" || (schema.Type == null && IsAllBooleanEnum(schema)))
        {
            CreateBooleanEnum(schema, key);
        }
        else
        {
            // Mixed types - create const object
            CreateMixedTypeEnum(schema, key);
        }
    }

    /// <summary>
    /// For a declared string type, only OpenApiString values are kept; any other value kinds in the
    /// list are left out of EnumValues.
    /// </summary>
    void CreateStringEnum(OpenApiSchema schema, string key)
    {
        ValidateEnumValues(schema, key);
        var values = new List<string>();

        foreach (var enumValue in schema.Enum)
        {
            if (enumValue is Microsoft.OpenApi.Any.OpenApiString stringValue)
            {
                values.Add(stringValue.Value);
            }
        }

        // A non-empty Title names the type as if it were the component schema of that title;
        // otherwise the name is taken from the key. FullReference keeps the key either way.
        var modelToProcess = new PathEntry
        {
            Name = !string.IsNullOrEmpty(schema.Title) ? NameHelper.ToTypeReference("#/components/schemas/" + schema.Title) : NameHelper.ToTypeReference(key),
            FullReference = key,
            Info = SchemaKind.StringEnum,
            EnumKind = ModelKind.String,
            EnumValues = values,
            IsNullable = schema.Nullable
        };

        schemaManager.Register(key, modelToProcess, schema);
    }

    /// <summary>
    /// Integer and number enums both register with ModelKind.Number; only OpenApiInteger values are
    /// read here.
    /// </summary>
    void CreateIntegerEnum(OpenApiSchema schema, string key)
    {
        ValidateEnumValues(schema, key);
        var values = new List<string>();

        foreach (var enumValue in schema.Enum)
        {
            if (enumValue is Microsoft.OpenApi.Any.OpenApiInteger intValue)
            {
                values.Add(intValue.Value.ToString());
            }
        }

        var modelToProcess = new PathEntry
        {
            Name = !string.IsNullOrEmpty(schema.Title) ? NameHelper.ToTypeReference("#/components/schemas/" + schema.Title) : NameHelper.ToTypeReference(key),
            FullReference = key,
            Info = SchemaKind.StringEnum,
            EnumKind = ModelKind.Number,
            EnumValues = values,
            IsNullable = schema.Nullable
        };

        schemaManager.Register(key, modelToProcess, schema);
    }

    void CreateNumberEnum(OpenApiSchema schema, string key)
    {
        ValidateEnumValues(schema, key);
        var values = new List<string>();

        foreach (var enumValue in schema.Enum)
        {
            if (enumValue is Microsoft.OpenApi.Any.OpenApiDouble doubleValue)
            {
                // Invariant culture keeps the decimal point fixed, so 2.5 is written as 2.5 rather
                // than a culture form such as 2,5.
                values.Add(doubleValue.Value.ToString(CultureInfo.InvariantCulture));
            }
            else if (enumValue is Microsoft.OpenApi.Any.OpenApiFloat floatValue)
            {
                values.Add(floatValue.Value.ToString(CultureInfo.InvariantCulture));
            }
        }

        var modelToProcess = new PathEntry
        {
            Name = !string.IsNullOrEmpty(schema.Title) ? NameHelper.ToTypeReference("#/components/schemas/" + schema.Title) : NameHelper.ToTypeReference(key),
            FullReference = key,
            Info = SchemaKind.StringEnum,
            EnumKind = ModelKind.Number,
            EnumValues = values,
            IsNullable = schema.Nullable
        };

        schemaManager.Register(key, modelToProcess, schema);
    }

    void CreateBooleanEnum(OpenApiSchema schema, string key)
    {
        ValidateEnumValues(schema, key);
        var values = new List<string>();

        foreach (var enumValue in schema.Enum)
        {
            if (enumValue is Microsoft.OpenApi.Any.OpenApiBoolean boolValue)
            {
                // bool.ToString gives True or False, lowered here to true and false.
                values.Add(boolValue.Value.ToString().ToLowerInvariant());
            }
        }

        var modelToProcess = new PathEntry
        {
            Name = !string.IsNullOrEmpty(schema.Title) ? NameHelper.ToTypeReference("#/components/schemas/" + schema.Title) : NameHelper.ToTypeReference(key),
            FullReference = key,
            Info = SchemaKind.StringEnum,
            EnumKind = ModelKind.Boolean,
            EnumValues = values,
            IsNullable = schema.Nullable
        };

        schemaManager.Register(key, modelToProcess, schema);
    }

    /// <summary>
    /// Values keep their kind as text: strings are wrapped in double quotes and the rest are
    /// written bare, so ["a", 1, true] becomes "a", 1 and true, and a string member stays distinct
    /// from a number or boolean with the same text.
    /// </summary>
    void CreateMixedTypeEnum(OpenApiSchema schema, string key)
    {
        ValidateEnumValues(schema, key);
        var values = new List<string>();

        foreach (var enumValue in schema.Enum)
        {
            if (enumValue is Microsoft.OpenApi.Any.OpenApiString stringValue)
            {
                values.Add($"\"{stringValue.Value}\"");
            }
            else if (enumValue is Microsoft.OpenApi.Any.OpenApiInteger intValue)
            {
                values.Add(intValue.Value.ToString());
            }
            else if (enumValue is Microsoft.OpenApi.Any.OpenApiDouble doubleValue)
            {
                values.Add(doubleValue.Value.ToString(CultureInfo.InvariantCulture));
            }
            else if (enumValue is Microsoft.OpenApi.Any.OpenApiFloat floatValue)
            {
                values.Add(floatValue.Value.ToString(CultureInfo.InvariantCulture));
            }
            else if (enumValue is Microsoft.OpenApi.Any.OpenApiBoolean boolValue)
            {
                values.Add(boolValue.Value.ToString().ToLowerInvariant());
            }
            else
            {
                // Any other value kind is written with its ToString text.
                values.Add(enumValue?.ToString() ?? "null");
            }
        }

        var modelToProcess = new PathEntry
        {
            Name = !string.IsNullOrEmpty(schema.Title) ? NameHelper.ToTypeReference("#/components/schemas/" + schema.Title) : NameHelper.ToTypeReference(key),
            FullReference = key,
            Info = SchemaKind.StringEnum,
            EnumKind = ModelKind.ConstObject,
            EnumValues = values,
            IsNullable = schema.Nullable
        };

        schemaManager.Register(key, modelToProcess, schema);
    }

    /// <summary>
    /// Throws NotSupportedException for a missing or empty enum list or any null element; each
    /// builder calls it before reading values, so the loops that follow never see a null entry.
    /// </summary>
    void ValidateEnumValues(OpenApiSchema schema, string key)
    {
        if (schema.Enum == null || schema.Enum.Count == 0)
        {
            throw new NotSupportedException($"Schema '{key}' has no enum values");
        }

        foreach (var enumValue in schema.Enum)
        {
            if (enumValue == null)
            {
                throw new NotSupportedException($"Schema '{key}' contains null enum value");
            }
        }
    }

    // Helper methods to check if all enum values are of the same type
    bool IsAllStringEnum(OpenApiSchema schema)
    {
        // Empty or absent lists return false in each of these checks, so none of them picks a
        // typed builder by default.
        if (schema.Enum == null || schema.Enum.Count == 0)
        {
            return false;
        }

        foreach (var enumValue in schema.Enum)
        {
            if (!(enumValue is Microsoft.OpenApi.Any.OpenApiString))
            {
                return false;
            }
        }
        return true;
    }

    bool IsAllIntegerEnum(OpenApiSchema schema)
    {
        if (schema.Enum == null || schema.Enum.Count == 0)
        {
            return false;
        }

        foreach (var enumValue in schema.Enum)
        {
            if (!(enumValue is Microsoft.OpenApi.Any.OpenApiInteger))
            {
                return false;
            }
        }
        return true;
    }

    bool IsAllNumberEnum(OpenApiSchema schema)
    {
        if (schema.Enum == null || schema.Enum.Count == 0)
        {
            return false;
        }

        foreach (var enumValue in schema.Enum)
        {
            // Doubles and floats may be mixed here; integers are excluded, since all-integer lists
            // were already claimed by the integer check.
            if (!(enumValue is Microsoft.OpenApi.Any.OpenApiDouble) && !(enumValue is Microsoft.OpenApi.Any.OpenApiFloat))
            {
                return false;
            }
        }
        return true;
    }

    bool IsAllBooleanEnum(OpenApiSchema schema)
    {
        if (schema.Enum == null || schema.Enum.Count == 0)
        {
            return false;
        }

        foreach (var enumValue in schema.Enum)
        {
            if (!(enumValue is Microsoft.OpenApi.Any.OpenApiBoolean))
            {
                return false;
            }
        }
        return true;
    }
}
