/*
 * Converts identifiers to kebab case. It can first apply each regex replacement from
 * options.Sources in order, using Name as the pattern and Path as the replacement. It then
 * lowercases every uppercase letter, inserting a hyphen before those that start a new word.
 */
using App.Contracts;
using App.Reflection.Proxies;
using System;
using System.Linq;
using System.Text;

namespace App.Sync
{
    class KebabCaseConverter : IStringTransform
    {
        private readonly IEngineOptions options;

        public KebabCaseConverter(IEngineOptions engineOptions)
        {
            options = engineOptions;
        }

        public string ToKebabCase(string text)
        {
            return ToKebabCase(text, applyReplacements: true);
        }
        public string ToKebabCase(string text, bool applyReplacements)
        {
            // Null or empty input returns an empty string before any replacement runs.
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            // Aggregate chains the replacements, so each one sees the previous one's output.
            var domainsReplaced = applyReplacements == false ? text : options.Sources.Aggregate(text,
                                (current, entry) => System.Text.RegularExpressions.Regex.Replace(current, entry.Name, entry.Path));

            var builder = new StringBuilder();

            char[] chars = domainsReplaced.ToCharArray();

            for (int j = 0; j < chars.Length; j++)
            {
                char letter = chars[j];
                bool isUpper = Char.IsUpper(letter);

                if (j == 0)
                {
                    // The first character is only lowercased and never gets a hyphen.
                    builder.Append(Char.ToLowerInvariant(letter));
                }
                else if (isUpper)
                {
                    bool previousCharIsUpper = j > 0 && char.IsUpper(chars[j - 1]);
                    bool nextCharIsNotUpper = j < chars.Length - 1 && !char.IsUpper(chars[j + 1]);

                    bool previousCharIsLetter = j > 0 && char.IsLetter(chars[j - 1]);
                    bool nextCharIsNotLetterOrDigit = j < chars.Length - 1 && !char.IsLetterOrDigit(chars[j + 1]);

                    // A hyphen is added when the previous character is a letter, the next
                    // character is a letter or digit or this is the last character, and either the
                    // previous character is not uppercase or the next one is not. Traces:
                    // "XMLParser" becomes "xml-parser", "userId" becomes "user-id", and "ItemA"
                    // becomes "item-a".
                    if (previousCharIsLetter && !nextCharIsNotLetterOrDigit && (!previousCharIsUpper || nextCharIsNotUpper))
                    {
                        builder.Append('-');
                    }

                    builder.Append(Char.ToLowerInvariant(letter));
                }
                else
                {
                    // Characters that are not uppercase, including digits and separators, are kept
                    // unchanged.
                    builder.Append(letter);
                }
            }

            return builder.ToString();
        }
    }
}
