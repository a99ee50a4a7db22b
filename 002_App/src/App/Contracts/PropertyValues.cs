namespace App.Contracts
{
    /// <summary>
    /// Mutable holder for a target object, the arguments, and a property list. Nothing is copied,
    /// and unset values are null.
    /// </summary>
    internal class PropertyValues
    {
        private object target;
        private object[] arguments;
        private System.Collections.Generic.List<System.Reflection.PropertyInfo> properties;


        public object Target()
        {
            return target;
        }

        public void Target(object value)
        {
            target = value;
        }


        public object[] Arguments()
        {
            return arguments;
        }

        public void Arguments(object[] value)
        {
            arguments = value;
        }


        public System.Collections.Generic.List<System.Reflection.PropertyInfo> Properties()
        {
            return properties;
        }

        public void Properties(System.Collections.Generic.List<System.Reflection.PropertyInfo> value)
        {
            properties = value;
        }
    }
}
