/*
 * Resolves member names and parameter strategies for an operation; some members also take an
 * InjectableBuilder.
 */
#nullable enable
namespace Codegen.Core;

internal interface IMemberNameResolver
{
    string ResolveMethodName(global::Codegen.Core.IOperation operation, global::Codegen.Angular.InjectableBuilder builder);
    /// <summary>
    /// GetStrategy and ResolveStrategy both return ParametersParseResult; only ResolveStrategy also
    /// takes the builder.
    /// </summary>
    global::Codegen.Core.ParametersParseResult GetStrategy(global::Codegen.Core.IOperation operation);
    global::Codegen.Core.ParametersParseResult ResolveStrategy(global::Codegen.Core.IOperation operation, global::Codegen.Angular.InjectableBuilder builder);
    string GetMemberName(global::Codegen.Core.IOperation operation);
    global::Codegen.Core.ResolvedMember ResolveMember(global::Codegen.Core.IOperation operation, global::Codegen.Angular.InjectableBuilder builder);
}
