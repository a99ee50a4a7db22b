/*
 * Apply takes a schema definition plus an IOptions value; CanHandle tests the options, and
 * CreateBuilder turns them into an InjectableBuilder.
 */
#nullable enable
namespace Codegen.Core;

internal interface IOptionsBinder
{
    void Apply(global::App.Reflection.Proxies.SchemaDefinition definition, global::EvteNia.TypeScript.Options.Fluent.IOptions options);
    bool CanHandle(global::EvteNia.TypeScript.Options.Fluent.IOptions options);
    global::Codegen.Angular.InjectableBuilder CreateBuilder(global::EvteNia.TypeScript.Options.Fluent.IOptions options);
}
