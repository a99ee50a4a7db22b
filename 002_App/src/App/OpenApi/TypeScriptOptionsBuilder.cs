/*
 * Fluent options step: WithTypesBarrel turns on TypesBarrel in the wrapped engine configuration
 * and returns this builder, so calls chain.
 */
using System;
using App.Contracts;
using EvteNia.TypeScript.Options.Fluent;

namespace App.OpenApi;

internal class TypeScriptOptionsBuilder(IEngineOptions configuration) : ITypeScriptOptionsBuilder
{
    private readonly IEngineOptions configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));

    public ITypeScriptOptionsBuilder WithTypesBarrel()
    {
        configuration.TypesBarrel = true;
        return this;
    }
}
