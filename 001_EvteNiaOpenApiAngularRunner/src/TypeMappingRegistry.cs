namespace EvteNia.OpenApi.Angular.Runner;

/// <summary>
/// Parses --type-mapping CLI entries of the form &lt;slug&gt;=&lt;target&gt; against an
/// allowlist of supported OpenAPI format conversions. Each slug maps to a single
/// OpenAPI (Type, Format) pair; the only valid target value is the TypeScript
/// type that the generated client should emit.
/// </summary>
internal static class TypeMappingRegistry
{
    /// <summary>
    /// Target is the only value a user may type after the equals sign; ClrType is what is passed on
    /// to the generator.
    /// </summary>
    private record AllowedMapping(string OpenApiType, string Format, string Target, Type ClrType);

    /// <summary>
    /// Slug lookup ignores case, so "INT64=bigint" is accepted as well.
    /// </summary>
    private static readonly Dictionary<string, AllowedMapping> Allowed = new(StringComparer.OrdinalIgnoreCase)
    {
        ["int64"] = new("integer", "int64", "bigint", typeof(long)),
        ["decimal"] = new("number", "decimal", "string", typeof(string)),
        ["date-time"] = new("string", "date-time", "string", typeof(string)),
        ["date"] = new("string", "date", "string", typeof(string)),
    };

    /// <summary>
    /// Built from the dictionary keys, so error messages stay in step with the allowlist.
    /// </summary>
    private static string SupportedSlugs => string.Join(", ", Allowed.Keys);

    /// <summary>
    /// Returns false with a message and placeholder outputs on bad input; the outputs are
    /// meaningful only when it returns true.
    /// </summary>
    public static bool TryParse(
        string entry,
        out string openApiType,
        out string format,
        out Type clrType,
        out string error)
    {
        openApiType = string.Empty;
        format = string.Empty;
        clrType = typeof(object);
        error = string.Empty;

        var eq = entry.IndexOf('=');
        // Rejects a missing equals sign, an empty slug ("=bigint") and an empty target ("int64=");
        // only the first equals sign splits.
        if (eq <= 0 || eq == entry.Length - 1)
        {
            error = $"invalid --type-mapping '{entry}': expected <slug>=<target>. Supported slugs: {SupportedSlugs}";
            return false;
        }

        var slug = entry[..eq].Trim();
        // Whitespace around both sides is trimmed, so "date = string" is accepted; a target made
        // only of spaces then fails the target check.
        var target = entry[(eq + 1)..].Trim();

        if (!Allowed.TryGetValue(slug, out var allowed))
        {
            error = $"unknown --type-mapping format '{slug}'. Supported: {SupportedSlugs}";
            return false;
        }

        // Each slug allows exactly one target, compared without regard to case, so "int64=BigInt"
        // passes while "int64=number" fails.
        if (!string.Equals(target, allowed.Target, StringComparison.OrdinalIgnoreCase))
        {
            error = $"--type-mapping '{slug}' only supports target '{allowed.Target}', got '{target}'";
            return false;
        }

        openApiType = allowed.OpenApiType;
        format = allowed.Format;
        clrType = allowed.ClrType;
        return true;
    }
}
