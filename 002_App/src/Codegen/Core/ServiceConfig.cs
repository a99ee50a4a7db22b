#pragma warning disable CS1591
using System.Collections.Generic;
using App.Reflection.Proxies;
using Codegen.Angular;

namespace Codegen.Core;

/// <summary>
/// What one generated service class is written from: its operations, the Angular options, the
/// parts that write imports, signatures and request bodies, and the base service it extends when
/// there is one.
/// </summary>
internal class ServiceConfig
{
    private readonly List<IOperation> operations;
    private readonly InjectableBuilder options;
    private readonly IImportWriter importManager;
    private readonly IPropertyTupleBuilder signatureGenerator;
    private readonly ITypeNameFormatter httpCallGenerator;
    private readonly IMetadataBag? metadataSource;

    public ServiceConfig(
        IEnumerable<IOperation> operations,
        InjectableBuilder options,
        IImportWriter importManager,
        IPropertyTupleBuilder signatureGenerator,
        ITypeNameFormatter httpCallGenerator,
        IMetadataBag? metadataSource = null)
    {
        this.operations = operations == null ? null : new List<IOperation>(operations);
        this.options = options;
        this.importManager = importManager;
        this.signatureGenerator = signatureGenerator;
        this.httpCallGenerator = httpCallGenerator;
        this.metadataSource = metadataSource;
    }

    /// <summary>
    /// Writes the parameter-object code of each operation; without it none is written.
    /// </summary>
    public IParameterNamer? DocumentationGenerator { get; set; }

    public IEnumerable<IOperation> GetOperations() => operations;

    public InjectableBuilder GetOptions() => options;

    public IImportWriter GetImportManager() => importManager;

    public IPropertyTupleBuilder GetSignatureGenerator() => signatureGenerator;

    public ITypeNameFormatter GetHttpCallGenerator() => httpCallGenerator;

    /// <summary>
    /// True when the service extends a base service.
    /// </summary>
    public bool HasMetadataSource() => metadataSource != null;

    /// <summary>
    /// Names every missing part; an empty list means the service can be written.
    /// </summary>
    public List<string> Validate()
    {
        var errors = new List<string>();
        if (operations == null)
        {
            errors.Add("Operations are required");
        }
        if (options == null)
        {
            errors.Add("Options are required");
        }
        if (importManager == null)
        {
            errors.Add("Import manager is required");
        }
        if (signatureGenerator == null)
        {
            errors.Add("Signature generator is required");
        }
        if (httpCallGenerator == null)
        {
            errors.Add("HTTP call generator is required");
        }
        return errors;
    }
}
#pragma warning restore CS1591
