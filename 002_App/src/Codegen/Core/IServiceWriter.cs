/*
 * Declares Generate for a set of operations and WriteServiceFile for one named service, both using
 * an InjectableBuilder and an IPropertyFilter.
 */
#nullable enable
namespace Codegen.Core;

internal interface IServiceWriter
{
    /// <summary>
    /// Unlike WriteServiceFile, Generate takes no service name.
    /// </summary>
    void Generate(global::App.Reflection.Proxies.SchemaDefinition definition, global::System.Collections.Generic.IEnumerable<global::Codegen.Core.IOperation> operations, global::Codegen.Angular.InjectableBuilder builder, global::Codegen.Core.IPropertyFilter filter);
    /// <summary>
    /// baseApiService, injectionTokensFile and customPath all default to null, so only the
    /// definition, name, operations, builder and filter are required.
    /// </summary>
    void WriteServiceFile(global::App.Reflection.Proxies.SchemaDefinition definition, string serviceName, global::System.Collections.Generic.IEnumerable<global::Codegen.Core.IOperation> operations, global::Codegen.Angular.InjectableBuilder builder, global::Codegen.Core.IPropertyFilter filter, global::App.Reflection.Proxies.IMetadataBag? baseApiService = null, global::App.Reflection.Proxies.IResolverSource? injectionTokensFile = null, string? customPath = null);
    /// <summary>
    /// Returns the metadata bag that can then be passed to WriteServiceFile as baseApiService.
    /// </summary>
    global::App.Reflection.Proxies.IMetadataBag WriteBaseApiService(global::App.Reflection.Proxies.SchemaDefinition definition, global::Codegen.Angular.InjectableBuilder builder, string? customPath = null, global::App.Reflection.Proxies.IResolverSource? injectionTokensFile = null);
}
