/*
 * Runs a fixed sequence of steps over one OpenAPI document: a null check, then the registration of
 * built-in schemas, then nine document processors, each handed the same document instance in turn.
 * The steps run strictly one after another with no branching, so a step sees whatever an earlier
 * step left in the document or in the shared registries. Adding, removing or reordering a call
 * changes what later steps find.
 */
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
    /// <summary>
    /// Runs before any document step. PrimitiveSchemaRegistrar implements this interface: it fills
    /// the shared schema registry with built-in types and skips any type already registered.
    /// </summary>
    private readonly Codegen.Core.IStartable _primitiveSchemaRegistrar;
    private readonly IDocumentPostProcessor _componentSchemaRegistrar;
    private readonly IDocumentWriter _parameterSchemaVisitor;
    private readonly IDocumentReader _requestBodySchemaExtractor;
    private readonly IDocumentLoader _responseSchemaExtractor;
    private readonly IDocumentValidator _headerSchemaCollector;
    private readonly IDocumentProcessor _inlineSchemaExtractor;
    private readonly IDocumentNormalizer _callbackSchemaProcessor;
    private readonly IDocumentExporter _encodingHeaderWalker;
    private readonly IDocumentVisitor _webhookSchemaExtractor;

    public DocumentProcessingPipeline(
        Codegen.Core.IStartable primitiveSchemaRegistrar,
        IDocumentPostProcessor componentSchemaRegistrar,
        IDocumentWriter parameterSchemaVisitor,
        IDocumentReader requestBodySchemaExtractor,
        IDocumentLoader responseSchemaExtractor,
        IDocumentValidator headerSchemaCollector,
        IDocumentProcessor inlineSchemaExtractor,
        IDocumentNormalizer callbackSchemaProcessor,
        IDocumentExporter encodingHeaderWalker,
        IDocumentVisitor webhookSchemaExtractor)
    {
        _primitiveSchemaRegistrar = primitiveSchemaRegistrar;
        _componentSchemaRegistrar = componentSchemaRegistrar;
        _parameterSchemaVisitor = parameterSchemaVisitor;
        _requestBodySchemaExtractor = requestBodySchemaExtractor;
        _responseSchemaExtractor = responseSchemaExtractor;
        _headerSchemaCollector = headerSchemaCollector;
        _inlineSchemaExtractor = inlineSchemaExtractor;
        _callbackSchemaProcessor = callbackSchemaProcessor;
        _encodingHeaderWalker = encodingHeaderWalker;
        _webhookSchemaExtractor = webhookSchemaExtractor;
    }

    /// <summary>
    /// Preprocesses an OpenAPI document before session creation.
    /// </summary>
    public void ExecutePipeline(OpenApiDocument document)
    {
        // Rejects null before any step runs, so a null document causes no registration and no
        // processor call. The callback step reads the document's members without checking it for
        // null itself.
        if (document == null) throw new ArgumentNullException(nameof(document));

        // Foundation types
        _primitiveSchemaRegistrar.RegisterPrimitiveSchemas();

        // Document processors, run in sequence
        _componentSchemaRegistrar.RegisterUnreferencedSchemas(document);
        // The nine processors below run in this exact order, all on the same document object.
        _parameterSchemaVisitor.Visit(document);
        _requestBodySchemaExtractor.ExtractDocumentRequestBodies(document);
        _responseSchemaExtractor.ExtractDocument(document);
        _headerSchemaCollector.Collect(document);
        _inlineSchemaExtractor.ExtractDocument(document);
        // SchemaReferenceAssigner implements this interface. It walks component callbacks and
        // path-level callbacks and dispatches their inline schemas together with JSON Pointer
        // paths.
        _callbackSchemaProcessor.ProcessDocument(document);              // callbacks
        _encodingHeaderWalker.Process(document);
        _webhookSchemaExtractor.ExtractFromDocument(document);
    }
}
