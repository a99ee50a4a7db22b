/*
 * Builds a ParameterSet for an operation and strategy, selects query and header parameters, and
 * tests a parameter for single-parameter exclusion.
 */
#nullable enable
namespace Codegen.Core;

internal interface IPropertyBuilder
{
    global::Codegen.Core.ParameterSet Build(global::Codegen.Core.IOperation operation, global::Codegen.Core.ParametersParseResult strategy);
    global::System.Collections.Generic.List<global::Codegen.Core.IParameter> SelectQueryParameters(global::Codegen.Core.IOperation operation);
    /// <summary>
    /// Only the header selection takes GeneratorOptions; the query selection needs just the
    /// operation.
    /// </summary>
    global::System.Collections.Generic.List<global::Codegen.Core.IParameter> SelectHeaderParameters(global::Codegen.Core.IOperation operation, global::Codegen.Core.GeneratorOptions options);
    bool IsExcludedFromSingleParameter(global::Codegen.Core.IParameter parameter);
}
