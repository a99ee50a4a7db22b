/*
 * Holds two reflected properties, a primary and a secondary. Both are plain settable fields with
 * no validation, and each stays null until it is assigned.
 */
using System.Reflection;

namespace App.Contracts
{
    class AccessorPair
    {
        PropertyInfo primaryInfo;
        PropertyInfo secondaryInfo;
        public System.Reflection.PropertyInfo PrimaryInfo
        {
            get { return primaryInfo; }
            set { primaryInfo = value; }
        }
        public System.Reflection.PropertyInfo SecondaryInfo
        {
            get { return secondaryInfo; }
            set { secondaryInfo = value; }
        }
    }
}
