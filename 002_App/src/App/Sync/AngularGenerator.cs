/*
 * Adapts two interfaces by delegation. AngularGenerator's Execute starts the injected runner, and
 * EngineWrapper passes Generate through to an inner source of the same interface.
 */
#nullable enable
using App.Contracts;
using EvteNia.TypeScript.OpenApi.Angular;
using System;

namespace App.Sync
{
    /// <summary>
    /// Runs generation through the injected runner; the source string is stored but not read.
    /// </summary>
    internal class AngularGenerator : IOpenApiAngularGenerator
    {
        private readonly IResettable _runner;
        private readonly string _source;
        public AngularGenerator(IResettable runner, string source)
        {
            this._runner = runner;
            this._source = source;
        }
        public void Execute()
        {
            _runner.Start();
        }
        public void Watch()
        {
            throw new System.NotImplementedException("Watch functionality is not available in this version");
        }
    }
    internal class EngineWrapper : IOutParamSource
    {
        private readonly IOutParamSource _inner;
        public EngineWrapper(IOutParamSource inner) { this._inner = inner; }
        public void Generate(out TypeMappingSet result)
        {
            // The inner call assigns the out parameter, so whatever the inner source writes is
            // exactly what the caller receives.
            this._inner.Generate(out result);
        }
    }
}
