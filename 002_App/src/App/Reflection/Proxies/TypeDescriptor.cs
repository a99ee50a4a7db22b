/*
 * Mutable holder that pairs a CLR type with its folder, file name, path, content, a ScanFlags
 * status and the dependency types listed for it. It has no behaviour of its own.
 */
using System;
using System.Collections.Generic;
using App.Contracts;

namespace App.Reflection.Proxies
{
    internal class TypeDescriptor
    {
        public string Folder { get; set; }

        public string Content { get; set; }

        public string FileName { get; set; }

        public Type ClrType { get; set; }

        public ScanFlags WriteStatus { get; set; }

        public string FilePath { get; set; }

        public IEnumerable<Type> Dependencies { get; set; }
    }
}
