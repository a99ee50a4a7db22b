/*
 * Bundles a target object, an argument array and a list of PropertyInfo, each behind a plain
 * get/set property. Every field starts null.
 */
namespace App.Contracts
{
    internal class PropertyValues
    {
        private object target;
        private object[] arguments;
        /// <summary>
        /// The list is stored by reference, so the object that set it and this instance share the
        /// same list.
        /// </summary>
        private System.Collections.Generic.List<System.Reflection.PropertyInfo> properties;


        public object Target
        {
            get
            {
                return target;
            }
            set
            {
                target = value;
            }
        }


        public object[] Arguments
        {
            get
            {
                return arguments;
            }
            set
            {
                arguments = value;
            }
        }


        public System.Collections.Generic.List<System.Reflection.PropertyInfo> Properties
        {
            get
            {
                return properties;
            }
            set
            {
                properties = value;
            }
        }
    }
}
