/*
 * A ProviderBootstrap whose Watch registers its options in a fresh container and runs the sequence
 * counter.
 */
namespace TypeScriptGeneration
{
    internal class ScanBuilder : App.Sync.ProviderBootstrap, App.Sync.IBatchFlusher, App.Contracts.IResettable
    {
        internal ScanBuilder(App.Sync.GenerationOptions options) : base(options)
        {
        }

        /// <summary>
        /// Unlike the callback variant, this registers no callback or IMemberConsumer. The options
        /// are registered before RegisterServices runs, and ISequenceCounter is resolved only after
        /// it.
        /// </summary>
        public void Watch(int millisecondsDelay = 1000)
        {
            Abstractions.ServiceContainer provider =
                new Abstractions.ServiceContainer();
            provider.Add<
                App.Contracts.IEngineOptions>(
                    Builder());
            App.Contracts.ServiceRegistry.RegisterServices(provider);
            provider.Get<App.Reflection.Proxies.ISequenceCounter>()
                .Run(millisecondsDelay);
        }
    }
}
