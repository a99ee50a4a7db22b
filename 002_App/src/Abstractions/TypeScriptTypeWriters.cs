using System;
using App.Reflection.Proxies;

namespace Abstractions;

/// <summary>
/// Helpers for writing TypeScript properties, with optional "| null" types
/// </summary>
internal static class TypeScriptTypeWriters
{
    /// <summary>
    /// Appends "| null" to a type, wrapping unions and intersections in parentheses
    /// </summary>
    public static string ApplyNullable(string type, bool nullable)
    {
        // The type is left unchanged when nullable is false or the type is empty.
        if (!nullable || string.IsNullOrEmpty(type))
            return type;

        // Any type already containing " | null" is returned as is, so applying this twice is
        // harmless.
        if (type.Contains(" | null"))
            return type;

        // Parentheses keep "| null" applying to the whole type. For example, "A | B" becomes "(A |
        // B) | null".
        if (type.Contains(" | ") || type.Contains(" & "))
            return "(" + type + ") | null";

        return type + " | null";
    }

    public static void WriteStringProperty(IParameterRuleBuilder builder, string name, string type, bool nullable, bool optional = false)
    {
        var propertyType = ApplyNullable(type, nullable);
        builder.AddNamedProperty(propertyType, name, null, optional);
    }

    public static void WriteReferenceProperty(IParameterRuleBuilder builder, string name, IMetadataBag type, bool nullable, bool optional = false)
    {
        if (!nullable)
        {
            builder.AddProperty(type, name, null, optional);
            return;
        }

        // A nullable reference needs a template, so the bound type keeps its import while "| null"
        // is appended.
        builder.AddTemplatedProperty(name, "$type | null", writer => writer.Bind("$type", type), null, optional);
    }

    public static void WriteTypeProperty(IParameterRuleBuilder builder, string name, Type type, bool nullable, bool optional = false)
    {
        if (!nullable)
        {
            builder.AddProperty(type, name, null, optional);
            return;
        }

        builder.AddTemplatedProperty(name, "$type | null", writer => writer.Bind("$type", type), null, optional);
    }

    public static void WriteCustomProperty(IParameterRuleBuilder builder, string name, string type, bool nullable, Action<ExpressionWriter> configure, bool optional = false)
    {
        var propertyType = ApplyNullable(type, nullable);
        builder.AddTemplatedProperty(name, propertyType, configure, null, optional);
    }

    public static void WriteArrayReferenceProperty(IParameterRuleBuilder builder, string name, IMetadataBag itemType, bool nullable, bool optional = false)
    {
        if (!nullable)
        {
            builder.AddCollectionProperty(itemType, name, null, optional);
            return;
        }

        // Here the nullable array is written as "T[] | null" directly, without going through
        // ApplyNullable.
        builder.AddTemplatedProperty(name, "$itemType[] | null", writer => writer.Bind("$itemType", itemType), null, optional);
    }

    public static void WriteArrayTypeProperty(IParameterRuleBuilder builder, string name, Type itemType, bool nullable, bool optional = false)
    {
        if (!nullable)
        {
            builder.AddCollectionProperty(itemType, name, null, optional);
            return;
        }

        // For example, for int with nullable this gives "number[] | null".
        builder.AddTemplatedProperty(name, "$itemType[] | null", writer => writer.Bind("$itemType", itemType), null, optional);
    }

    public static void WriteRecordReferenceProperty(IParameterRuleBuilder builder, string name, Type keyType, IMetadataBag valueType, bool nullable, bool optional = false)
    {
        if (!nullable)
        {
            builder.AddDictionaryProperty(keyType, valueType, name, null, optional);
            return;
        }

        // For a nullable record the key is always written as string, whatever keyType was passed.
        builder.AddTemplatedProperty(name, "Record<string, $valueType> | null", writer => writer.Bind("$valueType", valueType), null, optional);
    }

    public static void WriteRecordTypeProperty(IParameterRuleBuilder builder, string name, Type keyType, Type valueType, bool nullable, bool optional = false)
    {
        if (!nullable)
        {
            builder.AddDictionaryProperty(keyType, valueType, name, null, optional);
            return;
        }

        // Only the value type is bound. keyType is not used on the nullable path.
        builder.AddTemplatedProperty(name, "Record<string, $valueType> | null", writer => writer.Bind("$valueType", valueType), null, optional);
    }
}
