using App.Documents;
using Codegen.Core;
using EvteNia.OpenApi.Models;

namespace Codegen.Angular;

using Microsoft.OpenApi.Models;

/// <summary>
/// Implementation of TypeScript client document generator.
/// </summary>
internal class DocumentGenerator : IClientFactory
{
    private readonly IDocumentCleaner _preprocessor;
    private readonly ISchemaRegistry _schemaManager;
    private readonly App.Documents.IStartable _schemaHydrator;
    private readonly ISchemaListSource _operationBuilder;
    private readonly IClientBuilder _documentBuilder;

    /// <summary>
    /// Initializes a new instance of the DocumentGenerator class.
    /// </summary>
    public DocumentGenerator(IDocumentCleaner preprocessor, ISchemaRegistry schemaManager, App.Documents.IStartable schemaHydrator, ISchemaListSource operationBuilder, IClientBuilder documentBuilder)
    {
        _preprocessor = preprocessor;
        _schemaManager = schemaManager;
        _schemaHydrator = schemaHydrator;
        _operationBuilder = operationBuilder;
        _documentBuilder = documentBuilder;
    }

    /// <summary>
    /// Generates a TypeScript client document from OpenAPI document.
    /// </summary>
    /// <param name="document">OpenAPI document.</param>
    /// <returns>Generated client document.</returns>
    public ApiDescription Generate(OpenApiDocument document)
    {
        // Preprocess document before session creation
        _preprocessor.ExecutePipeline(document);

        // Hydrate registered schemas
        _schemaHydrator.Hydrate();

        // Collect operations and build document
        var operations = _operationBuilder.BuildOperations(document);
        // The registry passed here is the one filled by preprocessing, so schema filtering sees
        // every registered type.
        return _documentBuilder.CollectSchemas(_schemaManager, operations);
    }
}
