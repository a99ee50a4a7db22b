/*
 * Regex format string: {0} receives a token that must not touch letters, digits, underscore or $.
 */
namespace App.Contracts
{
    internal static class WordBoundaryPattern
    {
        public static string Pattern()
        {
            return pattern;
        }

        private static readonly string pattern = @"(?<![a-zA-Z0-9_$]){0}(?![a-zA-Z0-9_$])";
    }
}
