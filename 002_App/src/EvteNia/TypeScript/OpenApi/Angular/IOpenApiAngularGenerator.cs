namespace EvteNia.TypeScript.OpenApi.Angular;

/// <summary>
/// Generates Angular clients from an OpenAPI specification
/// </summary>
public interface IOpenApiAngularGenerator
{
    /// <summary>
    /// Runs generation once.
    /// </summary>
    void Execute();

    void Watch();
}
