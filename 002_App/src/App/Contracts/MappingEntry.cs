/*
 * One table row: a CLR type, its TypeScript name and a date flag.
 */
using System;

namespace App.Contracts
{
    internal class MappingEntry
    {
        public Type ClrType { get; set; }

        public string TypeScriptName { get; set; }

        public bool IsDate { get; set; }
    }
}
