/*
 * Pairs a type name with its resolver source as metadata. It repeats the name in Extensions with
 * an IsTypeReference flag, for code that reads only the extension dictionary.
 */
using App.Reflection.Proxies;
using System.Collections.Generic;

namespace TypeScriptGeneration
{
    internal class TypeReference : IMetadataBag
    {
        public string TypeName { get; }

        public IResolverSource TypeReference2 { get; }

        public IDictionary<string, object> Extensions { get; set; }

        public TypeReference(string typeName, IResolverSource source)
        {
            TypeName = typeName;
            TypeReference2 = source;
            Extensions = new Dictionary<string, object>
            {
                ["IsTypeReference"] = true,
                ["TypeName"] = typeName
            };
        }
    }
}
