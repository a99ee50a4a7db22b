#pragma warning disable CS1591
using System;

namespace Codegen.Core;

/// <summary>
/// Utility class for TypeScript and Angular naming conventions used throughout the codebase.
/// </summary>
internal static class CamelCaseConverter
{
    /// <summary>
    /// Creates a camelCase version of a string.
    /// </summary>
    /// <param name="input">The input string.</param>
    /// <returns>The camelCase version.</returns>
    public static string ToCamelCase(string input)
    {
        // Null gives an empty string; whitespace-only input is returned as is.
        if (string.IsNullOrWhiteSpace(input))
        {
            return input ?? string.Empty;
        }

        // Splitting only on '_', '-' and space: "user_ID" becomes "userId", but "UserID" stays one
        // part and becomes "userID".
        var parts = input.Split(['_', '-', ' '], StringSplitOptions.RemoveEmptyEntries);
        
        if (parts.Length == 0)
        {
            return input;
        }

        if (parts.Length == 1)
        {
            // Single word - just lowercase the first letter
            var part = parts[0];
            // A single part keeps its inner casing; only the first letter is lowered.
            return part.Length == 0 ? part : char.ToLowerInvariant(part[0]) + part.Substring(1);
        }

        // Multiple parts - convert first part to lowercase, subsequent parts to PascalCase
        var result = new System.Text.StringBuilder();
        // Unlike the single-part case, every part is fully lowercased first, so "My_URL" becomes
        // "myUrl".
        result.Append(parts[0].ToLowerInvariant());

        for (var i = 1; i < parts.Length; i++)
        {
            var part = parts[i].ToLowerInvariant();
            if (part.Length > 0)
            {
                result.Append(char.ToUpperInvariant(part[0]));
                if (part.Length > 1)
                {
                    result.Append(part.Substring(1));
                }
            }
        }

        return result.ToString();
    }
}
#pragma warning restore CS1591
