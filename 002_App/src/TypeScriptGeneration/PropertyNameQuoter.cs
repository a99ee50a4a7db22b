/*
 * Wraps property names in single quotes when they contain a listed symbol or a dot, or start with
 * a digit, so "content-type" becomes "'content-type'" and "2fa" becomes "'2fa'".
 */
using Abstractions;

namespace TypeScriptGeneration
{
    internal class PropertyNameQuoter : IAliasResolver
    {
        private static readonly char[] SpecialCharacters =
        {
            '+', '-', ' ', '/', '\\', '*', '@', ':', '{', '}', '[', ']', '(', ')', '!',
            '?', '#', '%', '^', '&', '=', '|', '<', '>', ',', ';', '\'', '"', '`', '~'
        };

        public string QuotePropertyName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;

            // Names that are not valid identifiers are written as quoted property keys
            if (NeedsQuotes(name) || name.Contains("."))
            {
                return "'" + name + "'";
            }

            return name;
        }

        /// <summary>
        /// Dots are not in the list, so this returns false for "a.b" even though QuotePropertyName
        /// quotes it.
        /// </summary>
        public bool NeedsQuotes(string name)
        {
            return name.IndexOfAny(SpecialCharacters) >= 0 ||
                   (name.Length > 0 && char.IsDigit(name[0]));
        }
    }
}
