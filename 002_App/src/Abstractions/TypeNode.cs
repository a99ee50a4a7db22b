/*
 * Holds one named union type: source schema, name, circular flag and member descriptors.
 */
using System.Collections.Generic;
using App.Documents;

namespace Abstractions
{
    internal class TypeNode
    {
        public PathEntry Source { get; set; }

        public string Name { get; set; }

        public bool IsCircular { get; set; }

        public List<TypeDescriptor> Members { get; set; } = new List<TypeDescriptor>();
    }
}
