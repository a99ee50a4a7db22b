namespace EvteNia.TypeScript.Angular.Shared.Options.Fluent;

/// <summary>
/// Builder for the handling of HTTP error status codes
/// </summary>
public interface IErrorHandlingBuilder
{
    /// <summary>
    /// Status codes are passed as a params array, so one call can list several codes.
    /// </summary>
    IErrorHandlingBuilder ReturnNullFor(params int[] statusCodes);

    IErrorHandlingBuilder ReturnErrorFor(params int[] statusCodes);

    IErrorHandlingBuilder ThrowFor(params int[] statusCodes);
}
