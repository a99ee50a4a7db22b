/*
 * Decides whether two OpenAPI schemas are equal by content, so that separately built but identical
 * schemas act as one key in a dictionary. Equals checks the scalar constraints first, then the
 * reference id, the property map, the required set, the enum and composition lists, and the
 * default value. Nested schemas go back through Equals recursively. Example values such as enum
 * entries and defaults are compared by their OpenAPI 3.0 JSON text. GetHashCode mixes only a
 * subset of what Equals checks, so equal schemas get equal hashes, and schemas that differ only in
 * nested content are told apart by Equals.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.OpenApi;
using Microsoft.OpenApi.Models;
using Microsoft.OpenApi.Writers;

namespace App.Documents;

/// <summary>
/// Custom comparer for OpenApiSchema that compares schemas by their structure and content,
/// not by reference. This ensures that schemas with the same content but different instances
/// are treated as equal.
/// </summary>
internal class SchemaEqualityComparer : IEqualityComparer<OpenApiSchema> {
    public bool Equals(OpenApiSchema? x, OpenApiSchema? y) {
        // Returning early when both arguments are the same instance also covers two nulls, so the
        // null check below only sees one null side.
        if (ReferenceEquals(x, y))
            return true;
        if (x == null || y == null)
            return false;

        // Compare basic properties
        if (x.Type != y.Type) return false;
        // The cheap scalar comparisons run before any recursion or JSON serialization, so most
        // unequal schemas are rejected quickly.
        if (x.Format != y.Format) return false;
        if (x.Nullable != y.Nullable) return false;
        if (x.Minimum != y.Minimum) return false;
        if (x.Maximum != y.Maximum) return false;
        if (x.ExclusiveMinimum != y.ExclusiveMinimum) return false;
        if (x.ExclusiveMaximum != y.ExclusiveMaximum) return false;
        if (x.MinLength != y.MinLength) return false;
        if (x.MaxLength != y.MaxLength) return false;
        if (x.Pattern != y.Pattern) return false;
        if (x.MinItems != y.MinItems) return false;
        if (x.MaxItems != y.MaxItems) return false;
        if (x.UniqueItems != y.UniqueItems) return false;

        // Compare reference (string ID)
        if (!CompareReference(x.Reference, y.Reference)) return false;

        // Compare properties dictionary
        if (!CompareDictionary(x.Properties, y.Properties)) return false;

        // Compare required properties
        if (!CompareSet(x.Required, y.Required)) return false;

        // Compare enum values
        if (!CompareList(x.Enum, y.Enum)) return false;

        // Compare items
        if (!Equals(x.Items, y.Items)) return false;
        // These two-argument calls bind to this class's Equals rather than object.Equals, so
        // nested item and additional-property schemas are compared by content.
        if (!Equals(x.AdditionalProperties, y.AdditionalProperties)) return false;

        // Compare oneOf/anyOf/allOf
        if (!CompareList(x.OneOf, y.OneOf)) return false;
        if (!CompareList(x.AnyOf, y.AnyOf)) return false;
        if (!CompareList(x.AllOf, y.AllOf)) return false;

        // Compare default value
        if (!CompareValue(x.Default, y.Default)) return false;

        return true;
    }

    /// <summary>
    /// Every input hashed here is also checked by Equals, which keeps the hash consistent with
    /// equality.
    /// </summary>
    public int GetHashCode(OpenApiSchema? obj) {
        if (obj == null) return 0;

        // Compute hash code based on content, not reference
        var hash = 17;
        hash = hash * 23 + (obj.Type?.GetHashCode() ?? 0);
        hash = hash * 23 + (obj.Format?.GetHashCode() ?? 0);
        hash = hash * 23 + obj.Nullable.GetHashCode();
        hash = hash * 23 + (obj.Minimum?.GetHashCode() ?? 0);
        hash = hash * 23 + (obj.Maximum?.GetHashCode() ?? 0);
        hash = hash * 23 + (obj.ExclusiveMinimum?.GetHashCode() ?? 0);
        hash = hash * 23 + (obj.ExclusiveMaximum?.GetHashCode() ?? 0);
        hash = hash * 23 + (obj.MinLength?.GetHashCode() ?? 0);
        hash = hash * 23 + (obj.MaxLength?.GetHashCode() ?? 0);
        hash = hash * 23 + (obj.Pattern?.GetHashCode() ?? 0);
        hash = hash * 23 + (obj.MinItems?.GetHashCode() ?? 0);
        hash = hash * 23 + (obj.MaxItems?.GetHashCode() ?? 0);
        hash = hash * 23 + obj.UniqueItems.GetHashCode();

        // Include reference string ID
        if (obj.Reference != null) {
            // Only the ReferenceV3 string is hashed, matching CompareReference, which ignores
            // every other field of the reference.
            hash = hash * 23 + (obj.Reference.ReferenceV3?.GetHashCode() ?? 0);
        }

        // Include properties count and keys
        if (obj.Properties != null) {
            hash = hash * 23 + obj.Properties.Count;
            // Sorting the keys makes the hash independent of dictionary order, so maps with keys
            // {"b","a"} and {"a","b"} hash alike, just as CompareDictionary treats them as equal.
            foreach (var key in obj.Properties.Keys.OrderBy(k => k)) {
                hash = hash * 23 + key.GetHashCode();
            }
        }

        // Include required count
        if (obj.Required != null) {
            // Only counts are hashed for required and enum, because equal sets or lists always
            // have equal counts.
            hash = hash * 23 + obj.Required.Count;
        }

        // Include enum count
        if (obj.Enum != null) {
            hash = hash * 23 + obj.Enum.Count;
        }

        return hash;
    }

    private bool CompareReference(OpenApiReference? ref1, OpenApiReference? ref2) {
        if (ref1 == null && ref2 == null)
            return true;
        if (ref1 == null || ref2 == null)
            return false;

        // Two references count as equal when their ReferenceV3 strings match, for example two
        // references that both resolve to "#/components/schemas/Pet".
        return ref1.ReferenceV3 == ref2.ReferenceV3;
    }

    private bool CompareDictionary(IDictionary<string, OpenApiSchema>? dict1, IDictionary<string, OpenApiSchema>? dict2) {
        if (dict1 == null && dict2 == null)
            return true;
        if (dict1 == null || dict2 == null)
            return false;
        // Once the counts match and every key of dict1 is found in dict2, the two maps have
        // exactly the same keys.
        if (dict1.Count != dict2.Count)
            return false;

        foreach (var kvp in dict1) {
            if (!dict2.TryGetValue(kvp.Key, out var value))
                return false;

            // Recursively compare nested schemas
            if (!Equals(kvp.Value, value))
                return false;
        }

        return true;
    }

    private bool CompareSet(ISet<string>? set1, ISet<string>? set2) {
        if (set1 == null && set2 == null)
            return true;
        if (set1 == null || set2 == null)
            return false;

        // SetEquals ignores order, so the required sets {"id","name"} and {"name","id"} are equal.
        return set1.SetEquals(set2);
    }

    /// <summary>
    /// Enum values are compared in order, so the same values in a different order count as unequal.
    /// </summary>
    private bool CompareList(IList<Microsoft.OpenApi.Any.IOpenApiAny>? list1, IList<Microsoft.OpenApi.Any.IOpenApiAny>? list2) {
        if (list1 == null && list2 == null)
            return true;
        if (list1 == null || list2 == null)
            return false;
        if (list1.Count != list2.Count)
            return false;

        // For enum values, compare the actual values
        for (int i = 0; i < list1.Count; i++) {
            // Compare OpenApi any values by their string representation
            var val1 = AnyToString(list1[i]);
            // Each entry is serialized to JSON, so values of different runtime types that write
            // the same text count as equal.
            var val2 = AnyToString(list2[i]);
            if (val1 != val2)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Schemas in oneOf, anyOf and allOf are compared position by position, so the same subschemas
    /// in a different order make the lists unequal.
    /// </summary>
    private bool CompareList(IList<OpenApiSchema>? list1, IList<OpenApiSchema>? list2) {
        if (list1 == null && list2 == null)
            return true;
        if (list1 == null || list2 == null)
            return false;
        if (list1.Count != list2.Count)
            return false;

        for (int i = 0; i < list1.Count; i++) {
            if (!Equals(list1[i], list2[i]))
                return false;
        }

        return true;
    }

    /// <summary>
    /// A null default and a present default are never equal, even if the present one would
    /// serialize to empty text.
    /// </summary>
    private bool CompareValue(Microsoft.OpenApi.Any.IOpenApiAny? val1, Microsoft.OpenApi.Any.IOpenApiAny? val2) {
        if (val1 == null && val2 == null)
            return true;
        if (val1 == null || val2 == null)
            return false;

        // Compare OpenApi any values by their string representation
        return AnyToString(val1) == AnyToString(val2);
    }

    private static string AnyToString(Microsoft.OpenApi.Any.IOpenApiAny? any) {
        if (any == null)
            return "";
        using var sw = new StringWriter();
        var writer = new OpenApiJsonWriter(sw);
        // The writer is fixed to OpenAPI 3.0 so that both sides of a comparison are serialized the
        // same way.
        any.Write(writer, OpenApiSpecVersion.OpenApi3_0);
        // Flushing before reading the StringWriter makes sure all buffered output is present in
        // the returned text.
        writer.Flush();
        return sw.ToString();
    }
}
