#pragma warning disable CS1591
using System.Linq;

namespace Codegen.Core;

/// <summary>
/// Utility class for options and conditional syntax generation.
/// </summary>
internal static class OptionsConditionHelper
{
    /// <summary>
    /// Determines whether the method parameters require an options parameter.
    /// </summary>
    /// <param name="parametersParseResult">The parameters parse result.</param>
    /// <returns>True if options are required, false otherwise.</returns>
    public static bool RequiresOptionsObject(ParametersParseResult? parametersParseResult)
    {
        // Without the options-prefix mode there is never an options object, whatever the
        // parameters.
        if (parametersParseResult == null || !parametersParseResult.GetUseOptionsPrefix())
        {
            return false;
        }

        // A positive depth alone makes the object required.
        if (parametersParseResult.GetRequiredParameterCount() > 0)
        {
            return true;
        }

        // Check for required parameters
        if (parametersParseResult.GetParameters() != null)
        {
            // Any required parameter forces callers to pass the object, so it cannot be optional.
            if (parametersParseResult.GetParameters().Any(arg => arg.IsRequired()))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Determines the appropriate conditional access marker for options parameters.
    /// </summary>
    /// <param name="parametersParseResult">The parameters parse result.</param>
    /// <returns>The conditional access marker (? or empty).</returns>
    public static string GetOptionalMarker(ParametersParseResult? parametersParseResult)
    {
        // "?" yields optional chaining, "options?.x", for an options object the caller may omit; a
        // required object is accessed as "options.x".
        if (!RequiresOptionsObject(parametersParseResult))
        {
            return "?";
        }

        return string.Empty;
    }

    /// <summary>
    /// Generates properly formatted options parameter access.
    /// </summary>
    /// <param name="paramName">The parameter name.</param>
    /// <param name="parametersParseResult">The parameters parse result.</param>
    /// <returns>The formatted options parameter access.</returns>
    public static string BuildOptionAccess(string paramName, ParametersParseResult? parametersParseResult)
    {
        var options = GetOptionalMarker(parametersParseResult);
        return $"options{options}.{paramName}";
    }

    /// <summary>
    /// Generates conditional check for options parameter existence.
    /// </summary>
    /// <param name="paramName">The parameter name.</param>
    /// <param name="parametersParseResult">The parameters parse result.</param>
    /// <returns>The formatted conditional check.</returns>
    public static string BuildOptionDefinedCheck(string paramName, ParametersParseResult? parametersParseResult)
    {
        var options = GetOptionalMarker(parametersParseResult);
        // Example with an optional object: "typeof options?.page !== 'undefined'".
        return $"typeof options{options}.{paramName} !== 'undefined'";
    }
}
#pragma warning restore CS1591
