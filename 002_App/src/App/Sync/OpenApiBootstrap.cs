using App.Contracts;
using App.OpenApi;
using Codegen.Angular;
using TypeScriptGeneration;

namespace App.Sync
{
 /// <summary>
 /// Runs the OpenAPI stage over the source, then writes the models it built through the engine in
 /// Document mode.
 /// </summary>
 internal class OpenApiBootstrap : IResettable
 {
  private readonly GenerationOptions _options;
  private readonly string _source;
  private readonly InjectableBuilder _angularOptions;
  private readonly OperationFilterOptions _openApiOptions;

  public OpenApiBootstrap(GenerationOptions options, string source, InjectableBuilder angularOptions, OperationFilterOptions openApiOptions)
  {
   _options = options;
   _source = source;
   _angularOptions = angularOptions;
   _openApiOptions = openApiOptions;
  }

  public void Start()
  {
   _options.Handlers.Add((ModelBuilder)new SchemaGenerator().Build(_source, _angularOptions, _openApiOptions));
   _options.Host = SourceKind.Document;
   new ProviderBootstrap(_options).Start();
  }
 }
}
