#pragma warning disable CS1591
using System;
using System.Text;

namespace Codegen.Core;

/// <summary>
/// Utility class for generating file names and handling file naming conventions.
/// </summary>
internal static class KebabCaseConverter
{
    /// <summary>
    /// Converts a string to kebab-case.
    /// </summary>
    /// <param name="input">The input string.</param>
    /// <returns>The kebab-case string.</returns>
    public static string ToKebabCase(string input)
    {
        // Null and empty input both yield an empty string.
        if (string.IsNullOrEmpty(input))
        {
            return string.Empty;
        }

        var result = new StringBuilder();
        var chars = input.ToCharArray();
        
        for (var i = 0; i < chars.Length; i++)
        {
            var currentChar = chars[i];
            
            // Handle separators
            if (!char.IsLetterOrDigit(currentChar))
            {
                // Add hyphen if this is not the first character and previous wasn't a hyphen
                if (i > 0 && result.Length > 0 && result[result.Length - 1] != '-')
                {
                    result.Append('-');
                }
                continue;
            }
            
            var isUpper = char.IsUpper(currentChar);
            
            // The first character is lowercased with no hyphen even when it is uppercase.
            if (i == 0)
            {
                result.Append(char.ToLowerInvariant(currentChar));
            }
            else if (isUpper)
            {
                // Check if this is the start of a new word
                var isPreviousUpper = i > 0 && char.IsUpper(chars[i - 1]);
                // A digit or the end of input also counts as "next lower", so "ABC" becomes
                // "a-b-c" and "XMLHttp" becomes "xml-http".
                var isNextLower = i < chars.Length - 1 && !char.IsUpper(chars[i + 1]);
                
                // Add hyphen if:
                // 1. Previous character is lowercase (e.g., "someWord" -> "some-word")
                // 2. Current is uppercase followed by lowercase in an uppercase sequence (e.g., "XMLHttp" -> "xml-http")
                if (i > 0 && char.IsLetterOrDigit(chars[i - 1]) && (!isPreviousUpper || isNextLower))
                {
                    result.Append('-');
                }
                
                result.Append(char.ToLowerInvariant(currentChar));
            }
            else
            {
                // Lowercase letters and digits pass through unchanged.
                result.Append(currentChar);
            }
        }
        
        return result.ToString();
    }
}
#pragma warning restore CS1591
