using System;

namespace App.Contracts
{
    /// <summary>
    /// A generated property whose type is known only as TypeScript text. Its CLR type is object.
    /// </summary>
    internal class ForeignKeyModel : DerivedProperty
    {
        public ForeignKeyModel(Type declaringType, string name, string typeScriptCode, bool? isInitialized)
            : base(declaringType, typeof(object), name)
        {
            TypeScriptCode = typeScriptCode;
            IsInitialized = isInitialized;
        }

        public string TypeScriptCode { get; }

        public bool? IsInitialized { get; }
    }
}
