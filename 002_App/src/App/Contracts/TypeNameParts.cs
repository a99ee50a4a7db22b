/*
 * Mutable holder splitting a type's identity into the Type itself, its namespace, simple name and
 * assembly name. Nothing keeps the three strings in step with TargetType.
 */
namespace App.Contracts
{
    internal class TypeNameParts
    {
        private System.Type targetType;
        /// <summary>
        /// The @ prefix lets the C# keyword namespace serve as a field name.
        /// </summary>
        private string @namespace;
        private string simpleName;
        private string assemblyName;


        public System.Type TargetType
        {
            get
            {
                return targetType;
            }
            set
            {
                targetType = value;
            }
        }


        public string Namespace
        {
            get
            {
                return @namespace;
            }
            set
            {
                @namespace = value;
            }
        }


        public string SimpleName
        {
            get
            {
                return simpleName;
            }
            set
            {
                simpleName = value;
            }
        }


        public string AssemblyName
        {
            get
            {
                return assemblyName;
            }
            set
            {
                assemblyName = value;
            }
        }
    }
}
