/*
 * Binds a reflected PropertyInfo to a name and an optional flag. All three are stored in plain
 * settable fields without validation, and unset values default to null, null and false.
 */
using System.Reflection;

namespace App.Contracts
{
    class PropertyBinding
    {
        PropertyInfo info;
        string name;
        bool isOptional;
        public System.Reflection.PropertyInfo Info
        {
            get { return info; }
            set { info = value; }
        }
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public bool IsOptional
        {
            get { return isOptional; }
            set { isOptional = value; }
        }
    }
}
