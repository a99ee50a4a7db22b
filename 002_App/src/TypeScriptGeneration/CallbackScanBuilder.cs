/*
 * A SyncRunner whose Watch wires a result callback into a fresh service container and then starts
 * the sequence counter.
 */
namespace TypeScriptGeneration
{
    internal class CallbackScanBuilder : App.Sync.SyncRunner, App.Sync.IBatchProcessor, App.Contracts.IOutParamSource
    {
        public CallbackScanBuilder(App.Sync.GenerationOptions options) : base(options)
        {
        }

        /// <summary>
        /// Each call builds a new container. The callback is stored on the shared options before
        /// they are registered, so a second call replaces the first callback. ResultPublisher is
        /// added as IMemberConsumer after the registry's services. ISequenceCounter then runs with
        /// the given delay, 1000 ms by default.
        /// </summary>
        public void Watch(
            System.Action<App.Contracts.TypeMappingSet> onResult, int millisecondsDelay = 1000)
        {
            Abstractions.ServiceContainer
                provider = new
                    Abstractions.ServiceContainer();
            Builder().MappingsCallback = onResult;
            provider.Add<
                App.Contracts.IEngineOptions>(
                    Builder());
            App.Contracts.ServiceRegistry.RegisterServices(provider);
            provider.Add<
                App.Contracts.IMemberConsumer,
                App.Sync.ResultPublisher>();
            provider.Get<App.Reflection.Proxies
                .ISequenceCounter>()
                .Run(millisecondsDelay);
        }
    }
}
