using System;
using System.Collections.Generic;

namespace App.Contracts
{
    /// <summary>
    /// A generated property typed by a template whose placeholders are replaced when it is
    /// written. Its CLR type is object.
    /// </summary>
    internal class CollectionModel : DerivedProperty
    {
        public CollectionModel(Type declaringType, string name, string typeTemplate, List<IReplacement> replacements, bool? isInitialized)
            : base(declaringType, typeof(object), name)
        {
            TypeTemplate = typeTemplate;
            Replacements = replacements;
            IsInitialized = isInitialized;
        }

        public string TypeTemplate { get; }

        public List<IReplacement> Replacements { get; }

        public bool? IsInitialized { get; }
    }
}
