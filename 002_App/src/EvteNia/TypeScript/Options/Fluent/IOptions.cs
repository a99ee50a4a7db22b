using EvteNia.TypeScript.Options.Fluent.Contexts;

namespace EvteNia.TypeScript.Options.Fluent;

/// <summary>
/// Root of the TypeScript fluent options: every section context returns IOptions, so calls chain
/// in any order.
/// </summary>
internal interface IOptions :
    IFilterRulesContext<IOptions>,
    INamingContext<IOptions>,
    IFileManagementContext<IOptions>,
    IGenerationContext<IOptions>,
    IDiagnosticsContext<IOptions>,
    IDynamicTemplatesContext<IOptions>,
    ITypeScriptContext<IOptions>
{
}
