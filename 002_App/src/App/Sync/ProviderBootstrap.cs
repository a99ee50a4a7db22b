/*
 * Starts a run: builds a fresh container, adds the result of Builder() as IEngineOptions before
 * the other bindings, and then resolves IStartable and calls Run.
 */
using App.Contracts;
using App.Reflection.Proxies;
using ServiceProvider = Abstractions.ServiceContainer;

namespace App.Sync
{
 internal class ProviderBootstrap : ScanBuilderBase, IResettable
 {
  internal ProviderBootstrap(GenerationOptions options) : base(options)
  {
  }
  public void Start()
  {
   var serviceProvider = new ServiceProvider();
   
   serviceProvider.Add<IEngineOptions>(Builder());
   
   ServiceRegistry.RegisterServices(serviceProvider);
   
   serviceProvider.Get<IStartable>().Run();
  }
 }
}
