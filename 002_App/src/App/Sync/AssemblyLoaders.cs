/*
 * Loads an assembly from raw bytes through System.Reflection, either fully or for reflection-only
 * inspection.
 */
namespace App.Sync
{
    internal class
        DefaultAssemblyLoader : App.Contracts.IBinaryAssemblyLoader
    {
        public System.Reflection.Assembly
            LoadFromBytes(
                byte[]
                    rawAssembly)
        {
            return System
                .Reflection
                .Assembly
                .Load(rawAssembly);
        }

        public System.Reflection.Assembly
            LoadReflectionOnlyFromBytes(
                byte[]
                    rawAssembly)
        {
            // ReflectionOnlyLoad throws PlatformNotSupportedException on .NET Core and later,
            // which FallbackAssemblyLoader catches.
            return System
                .Reflection
                .Assembly
                .ReflectionOnlyLoad(rawAssembly);
        }
    }
}
