#pragma warning disable CS1591
using System.Collections.Generic;
using App.Reflection.Proxies;

namespace Codegen.Core;

/// <summary>
/// One OpenAPI operation as a generated service method sees it. Despite the prefix this is a
/// class: OperationModelBuilder fills the properties, and the getter methods read them back.
/// </summary>
internal class IOperation
{
    /// <summary>
    /// The operationId, or a name built from verb and path when the document has none.
    /// </summary>
    public string MethodName { get; set; } = string.Empty;

    /// <summary>
    /// Upper-case HTTP verb, e.g. "GET".
    /// </summary>
    public string HttpMethod { get; set; } = string.Empty;

    public string Path { get; set; } = string.Empty;
    public string Summary { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;

    /// <summary>
    /// Name of the service the operation belongs to, derived from its first tag; operations are
    /// grouped into one service per value.
    /// </summary>
    public string ServiceName { get; set; } = string.Empty;

    public bool Deprecated { get; set; }
    public List<IParameter> Parameters { get; set; } = new();
    public ResponseModel? RequestBody { get; set; }
    public IOperationReturn Returns { get; set; } = new();
    public Dictionary<string, object> ImportMetadata { get; set; } = new();
    public List<IResolverSource> Imports { get; set; } = new();

    public string OperationTag => ServiceName;

    public List<IParameter> GetParameters() => Parameters;

    public IOperationReturn GetReturn() => Returns;

    public IOperationReturn GetResponse() => Returns;

    public IOperationReturn GetResult() => Returns;

    public string GetMethod() => HttpMethod;

    public string GetHttpMethod() => HttpMethod;

    public string GetOperationId() => MethodName;

    public string GetRawOperationName() => MethodName;

    public string GetId() => MethodName;

    public string GetPath() => Path;

    public string GetTag() => ServiceName;

    public bool IsDeprecated() => Deprecated;
}
#pragma warning restore CS1591
