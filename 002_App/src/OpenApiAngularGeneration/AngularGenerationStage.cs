/*
 * Runs Angular generation as a pipeline stage. ConfigureServices registers the options. Initialize
 * builds the model and generator, then converts the context's OpenAPI operations. Generate emits
 * TypeScript for those operations into the output directory.
 */
using System.Collections.Generic;
using System.Linq;
using e;
using f;
using g;
using i;
using j;

namespace OpenApiAngularGeneration;

internal partial class AngularGenerationStage : GeneratorStageBase<AngularGeneratorOptions>
{
    public AngularGenerationStage()
    {
        // Starts as an empty list so Generate and GetOperations see no null before Initialize
        // runs.
        _operations = new List<OperationModel>();
    }

    protected override AngularGeneratorOptions CreateModel()
        => new AngularGeneratorOptions();

    protected override void ConfigureServices(ServiceRegistry registry, AngularGeneratorOptions options)
    {
        registry.Register<ServiceDescriptor, AngularRegistration>();
        registry.Register<AngularGeneratorOptions>(options);
        // The same options object is passed again, registered under ModelContext.
        registry.Register<ModelContext>(options);
    }

    protected override void Initialize(GenerationContext context)
    {
        _model = new AngularModel();
        var settings = GetServices().Resolve<ResolvedSettings>();
        _generator = new AngularGenerator(_model, settings, Options, Logger, OutputWriter);
        // The generator is registered before LoadOperations resolves its converter, so later
        // resolutions from these services can obtain it.
        GetServices().Register<DocumentGenerator>(_generator);
        LoadOperations(context.GetOperations());
    }

    private void LoadOperations(List<OpenApiOperation> operations)
    {
        var converter = GetServices().Resolve<OperationConverter>();
        _operations = converter.Convert(operations).ToList();
    }

    protected override void Generate(GenerationContext context)
    {
        // If conversion produced no operations, no files are emitted.
        if (_operations == null || !_operations.Any())
        {
            return;
        }

        var emitter = new TypeScriptEmitter(new EmitOptions(), new TemplateModelFactory());
        emitter.Emit(GetOutputDirectory(), _operations, GetFileWriter(), _generator);
    }

    public List<OperationModel> GetOperations()
        => _operations;

    public DocumentGenerator GetGenerator()
        => _generator;
}
