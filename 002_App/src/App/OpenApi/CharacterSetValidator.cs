/*
 * Decides whether generated content should be written to a path and reports whether a file is
 * already there. In Equality mode, or when no file exists, the answer is always yes. In Base mode
 * with an existing file, the content is written only when the sequence of reserved characters
 * differs between the stored text and the new content.
 */
using App.Contracts;
using App.Reflection.Proxies;
using System;
using System.Linq;

namespace App.OpenApi
{
    class CharacterSetValidator : IConventionResolver
    {
        private readonly ICharSet charSet;
        private readonly IFileStore fileStore;

        public CharacterSetValidator(ICharSet characterSet, IFileStore store)
        {
            charSet = characterSet;
            fileStore = store;
        }

        public ScanFlags CreateValidationResult(OutputCasing mode, string path, string content)
        {
            var fileExists = fileStore.FileExists(path);
            // Every mode counts as a write when the file is missing.
            var isEqualComparison = mode == OutputCasing.Equality || !fileExists;
            var isBaseComparison = mode == OutputCasing.Base && fileExists;
            // Because of short-circuiting, the stored file is read only in Base mode and only when
            // the file exists.
            var isValid = isEqualComparison || (isBaseComparison && ReservedCharactersDiffer(path, content));

            return new ScanFlags
            {
                FileExists = fileExists,
                ShouldWrite = isValid
            };
        }

        private bool ReservedCharactersDiffer(string path, string content)
        {
            var reservedCharacters = charSet.GetReservedCharacters();
            // Only the ordered subsequence of reserved characters is compared. For example, with
            // reserved '{' and '}', stored "a{b}" and new "x{y}" both reduce to ['{','}'], so
            // nothing is written.
            var existingCharacters = fileStore.ReadText(path).ToCharArray().Where((character) => reservedCharacters.Contains(character)).ToList();
            return !Enumerable.SequenceEqual(content.ToCharArray().Where((character) => reservedCharacters.Contains(character)).ToList(), existingCharacters);
        }
    }
}
