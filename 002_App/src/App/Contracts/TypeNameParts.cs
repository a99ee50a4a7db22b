namespace App.Contracts
{
    /// <summary>
    /// Mutable holder for the pieces of a type's name and its assembly; every field starts null.
    /// </summary>
    internal class TypeNameParts
    {
        private System.Type targetType;
        private string @namespace;
        private string simpleName;
        private string assemblyName;


        public System.Type TargetType()
        {
            return targetType;
        }

        public void TargetType(System.Type value)
        {
            targetType = value;
        }


        public string Namespace()
        {
            return @namespace;
        }

        public void Namespace(string value)
        {
            @namespace = value;
        }


        public string SimpleName()
        {
            return simpleName;
        }

        public void SimpleName(string value)
        {
            simpleName = value;
        }


        public string AssemblyName()
        {
            return assemblyName;
        }

        public void AssemblyName(string value)
        {
            assemblyName = value;
        }
    }
}
