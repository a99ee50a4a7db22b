/*
 * Pairs a reflected PropertyInfo with an optional flag. Both are plain settable fields, and unset
 * values default to null and false.
 */
using System.Reflection;

namespace App.Contracts
{
    class FlaggedProperty
    {
        PropertyInfo info;
        bool isOptional;
        public System.Reflection.PropertyInfo Info
        {
            get { return info; }
            set { info = value; }
        }
        public bool IsOptional
        {
            get { return isOptional; }
            set { isOptional = value; }
        }
    }
}
