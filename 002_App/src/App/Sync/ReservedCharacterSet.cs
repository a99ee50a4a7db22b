/*
 * Holds the mutable list of reserved characters, seeded with every character of several keywords
 * and of one string of punctuation symbols. GetReservedCharacters returns the live list, and both
 * file builders call ResetReservedCharacters at the start of each file.
 */
using System.Collections.Generic;
using System.Linq;

using App.Reflection.Proxies;

namespace App.Sync
{
    class ReservedCharacterSet : ICharSet
    {
        static readonly string[] keywords = new string[] { "extends", "implements", "abstract", "interface", "export", "class", "enum", "Array", "new", "constructor" };
        static readonly string[] symbols = new string[] { "';{}:()=<>./-,?" };

        readonly List<char> reservedCharacters = keywords.Concat(symbols).SelectMany(o => o.ToCharArray()).ToList();

        public List<char> GetReservedCharacters()
        {
            return reservedCharacters;
        }

        public void AddReservedCharacters(params char[] characters)
        {
            // Characters already reserved are skipped and repeats in the argument are added once;
            // the seed list itself keeps repeated letters.
            reservedCharacters.AddRange(characters.Where(IsNotReserved).Distinct());
        }

        public void ResetReservedCharacters()
        {
            reservedCharacters.Clear();
            reservedCharacters.AddRange(keywords.Concat(symbols).SelectMany(o => o.ToCharArray()));
        }

        bool IsNotReserved(char character)
        {
            return !reservedCharacters.Contains(character);
        }
    }
}
