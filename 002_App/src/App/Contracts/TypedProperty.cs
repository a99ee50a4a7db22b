/*
 * Pairs a reflected PropertyInfo with a ResolutionMode stored in Target. Both are plain settable
 * fields with no validation.
 */
using System.Reflection;

namespace App.Contracts
{
    class TypedProperty
    {
        PropertyInfo info;
        App.Reflection.Proxies.ResolutionMode target;
        public System.Reflection.PropertyInfo Info
        {
            get { return info; }
            set { info = value; }
        }
        public App.Reflection.Proxies.ResolutionMode Target
        {
            get { return target; }
            set { target = value; }
        }
    }
}
