using System;
using System.Collections.Generic;
using App.Contracts;

namespace App.Reflection.Proxies
{
    /// <summary>
    /// Describes one generated output file and the CLR types it depends on.
    /// </summary>
    internal class TypeDescriptor
    {
        public string Name { get; set; }

        public string FullName { get; set; }

        public string OutputName { get; set; }

        public Type ClrType { get; set; }

        public ScanFlags DependencyInfo { get; set; }

        public string SourceFile { get; set; }

        public IEnumerable<Type> Dependencies { get; set; }
    }
}
