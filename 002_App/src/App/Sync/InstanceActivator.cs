using System;
using System.Linq;
using System.Reflection;
using App.Contracts;

namespace App.Sync
{
    internal class InstanceActivator : IInstanceFactory
    {
        public object CreateInstance(Type type, object[] args)
        {
            try
            {
                // Abstract types and interfaces are replaced by the first non-abstract class in any loaded
                // assembly that is assignable to them. Which class that is depends on assembly and
                // type order.
                if (type.IsAbstract || type.IsInterface)
                {
                    type = FindImplementation(type);
                }

                return Activator.CreateInstance(
                    type,
                    BindingFlags.CreateInstance | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public,
                    null,
                    args,
                    null);
            }
            catch
            {
                return null;
            }
        }

        private static Type FindImplementation(Type baseType)
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(x => x.GetTypes())
                .FirstOrDefault(x => x.IsClass && !x.IsAbstract && baseType.IsAssignableFrom(x));
        }
    }
}
