using System.Reflection;

namespace App.Contracts
{
    /// <summary>
    /// Pairs a reflected property with an on/off flag, which starts false until assigned.
    /// </summary>
    class FlaggedProperty
    {
        PropertyInfo info;
        bool isEnabled;
        public System.Reflection.PropertyInfo Info
        {
            get { return info; }
            set { info = value; }
        }
        public bool IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }
    }
}
