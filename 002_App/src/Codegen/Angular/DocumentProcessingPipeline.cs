using App.Documents;
using Codegen.Core;
using Microsoft.OpenApi.Models;
using System;

namespace Codegen.Angular;

/// <summary>
/// Preprocessor implementation that composes multiple specialized processors.
/// </summary>
internal class DocumentProcessingPipeline : IDocumentCleaner
{
    private readonly Codegen.Core.IStartable _schemaInitializer;
    private readonly IDocumentPostProcessor _constInitializer;
    private readonly IDocumentWriter _operationStatusInitializer;
    private readonly IDocumentReader _operationResultInitializer;
    private readonly IDocumentLoader _operationFailureInitializer;
    private readonly IDocumentValidator _routeParamsInitializer;
    private readonly IDocumentProcessor _extendedPropertyCollector;
    private readonly IDocumentNormalizer _webhooksProcessor;
    private readonly IDocumentExporter _discriminatorProcessor;
    private readonly IDocumentVisitor _inheritanceProcessor;

    public DocumentProcessingPipeline(
        Codegen.Core.IStartable schemaInitializer,
        IDocumentPostProcessor constInitializer,
        IDocumentWriter operationStatusInitializer,
        IDocumentReader operationResultInitializer,
        IDocumentLoader operationFailureInitializer,
        IDocumentValidator routeParamsInitializer,
        IDocumentProcessor extendedPropertyCollector,
        IDocumentNormalizer webhooksProcessor,
        IDocumentExporter discriminatorProcessor,
        IDocumentVisitor inheritanceProcessor)
    {
        _schemaInitializer = schemaInitializer;
        _constInitializer = constInitializer;
        _operationStatusInitializer = operationStatusInitializer;
        _operationResultInitializer = operationResultInitializer;
        _operationFailureInitializer = operationFailureInitializer;
        _routeParamsInitializer = routeParamsInitializer;
        _extendedPropertyCollector = extendedPropertyCollector;
        _webhooksProcessor = webhooksProcessor;
        _discriminatorProcessor = discriminatorProcessor;
        _inheritanceProcessor = inheritanceProcessor;
    }

    /// <summary>
    /// Preprocesses an OpenAPI document before session creation.
    /// </summary>
    public void ExecutePipeline(OpenApiDocument document)
    {
        // A null document is rejected here, before anything is registered, so a failed call leaves
        // the registry untouched.
        if (document == null) throw new ArgumentNullException(nameof(document));

        // Foundation types
        _schemaInitializer.RegisterPrimitiveSchemas();

        // Document processors, run in sequence
        _constInitializer.RegisterUnreferencedSchemas(document);
        _operationStatusInitializer.Visit(document);
        _operationResultInitializer.ExtractDocumentRequestBodies(document);
        _operationFailureInitializer.ExtractDocument(document);
        _routeParamsInitializer.Collect(document);
        _extendedPropertyCollector.ExtractDocument(document);
        // Callback schemas are given references only after the earlier passes have run and before
        // discriminators and inheritance are processed.
        _webhooksProcessor.ProcessDocument(document);              // callbacks
        _discriminatorProcessor.Process(document);
        _inheritanceProcessor.ExtractFromDocument(document);
    }
}
