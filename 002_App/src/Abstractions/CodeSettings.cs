#pragma warning disable CS1591
namespace Abstractions;

/// <summary>
/// What a group of operations, one generated service, needs; filled by
/// ServiceNameFormatter.BuildServiceDefinition and read for the service's doc comment.
/// </summary>
internal class CodeSettings
{
    private string name = "";
    private string description = "";
    private int operationCount;
    private bool hasUnionTypes;
    private bool usesHttpOptions;
    private string[] tags = new string[0];
    private bool hasAuthentication;
    private string[] httpMethods = new string[0];
    private bool hasFileUpload;
    private bool hasRequestBody;

    public string GetName() => name;

    public void SetName(string value) => name = value;

    public string GetDescription() => description;

    public void SetDescription(string value) => description = value;

    public int GetOperationsCount() => operationCount;

    public void SetOperationCount(int value) => operationCount = value;

    public bool GetUsesUnionTypes() => hasUnionTypes;

    public void SetHasUnionTypes(bool value) => hasUnionTypes = value;

    /// <summary>
    /// True when the operations need request options (headers, several operations or verbs other
    /// than GET), which the base service provides.
    /// </summary>
    public bool GetUsesBaseService() => usesHttpOptions;

    public void SetUsesHttpOptions(bool value) => usesHttpOptions = value;

    public void SetTags(string[] value) => tags = value;

    public bool GetRequiresAuthentication() => hasAuthentication;

    public void SetHasAuthentication(bool value) => hasAuthentication = value;

    public string[] GetSupportedHttpMethods() => httpMethods;

    public void SetHttpMethods(string[] value) => httpMethods = value;

    public void SetHasFileUpload(bool value) => hasFileUpload = value;

    public void SetHasRequestBody(bool value) => hasRequestBody = value;
}
#pragma warning restore CS1591
