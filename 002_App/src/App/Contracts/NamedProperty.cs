/*
 * Attaches a string label to a reflected PropertyInfo. Both are plain settable fields that start
 * as null and are never checked.
 */
using System.Reflection;

namespace App.Contracts
{
    class NamedProperty
    {
        PropertyInfo info;
        string label;
        public System.Reflection.PropertyInfo Info
        {
            get { return info; }
            set { info = value; }
        }
        public string Label
        {
            get { return label; }
            set { label = value; }
        }
    }
}
