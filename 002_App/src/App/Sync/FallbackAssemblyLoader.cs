/*
 * Chooses how to load assembly bytes. It does a full load when either filter option is set, and
 * otherwise tries a reflection-only load with a full load as fallback.
 */
namespace App.Sync
{
    internal class FallbackAssemblyLoader : App.Contracts.IAssemblyLoader
    {
        private readonly App.Contracts.IEngineOptions options;
        private readonly App.Contracts.IBinaryAssemblyLoader loader;

        public FallbackAssemblyLoader(
            App.Contracts.IEngineOptions
                options,
            App.Contracts.IBinaryAssemblyLoader
                loader)
        {
            this.options = options;
            this.loader = loader;
        }

        public System.Reflection.Assembly
            LoadAssembly(
                byte[]
                    rawAssembly)
        {
            // A non-null TypeFilter or ExcludeFilter forces a full load and skips the
            // reflection-only attempt entirely.
            if (options.TypeFilter != null ||
                options.ExcludeFilter !=
                null)
                return loader.LoadFromBytes(rawAssembly);
            try
            {
                // Only PlatformNotSupportedException triggers the retry with a full load. Any
                // other load error, such as BadImageFormatException, propagates to the caller.
                return loader.LoadReflectionOnlyFromBytes(rawAssembly);
            }
            catch (System.PlatformNotSupportedException)
            {
                return loader.LoadFromBytes(rawAssembly);
            }
        }
    }
}
