/*
 * Runs one generation in memory and hands back its results. It registers Builder as the engine
 * options and adds the shared services, registers ResultPublisher as the member consumer and runs
 * the startable service. Once Run has returned, it copies the mappings and timestamp from the
 * counter state into the out parameter.
 */
using App.Contracts;
using App.Reflection.Proxies;
using ServiceProvider = Abstractions.ServiceContainer;

namespace App.Sync
{
    internal class SyncRunner : ScanBuilderBase, IOutParamSource
    {
        internal SyncRunner(GenerationOptions parameters)
            : base(parameters) 
        {
        }

        public void Generate(out TypeMappingSet generationBehaviour)
        {
            var serviceProvider = new ServiceProvider();

            serviceProvider.Add<IEngineOptions>(Builder);

            ServiceRegistry.RegisterServices(serviceProvider);

            serviceProvider.Add<IMemberConsumer, ResultPublisher>();
            serviceProvider.Get<IStartable>().Run();

            var resultRegistry = serviceProvider.Get<ICounterState>();

            generationBehaviour = new TypeMappingSet(resultRegistry.TypeMappings, resultRegistry.Timestamp);
        }
    }
}
