/*
 * Groups a reflected property with a name, a list of IReplacement items and an optional flag. All
 * four are plain settable fields with no validation.
 */
using System.Collections.Generic;
using System.Reflection;

namespace App.Contracts
{
    class MappedType
    {
        PropertyInfo info;
        string name;
        /// <summary>
        /// Items is null until it is assigned. The setter stores the caller's list reference, so
        /// later changes to that list show through here.
        /// </summary>
        List<IReplacement> items;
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
        public System.Collections.Generic.List<IReplacement> Items
        {
            get { return items; }
            set { items = value; }
        }
        public bool IsOptional
        {
            get { return isOptional; }
            set { isOptional = value; }
        }
    }
}
