using System;
using Codegen.Core;

namespace EvteNia.TypeScript.Http.Shared.Options.Fluent;

/// <summary>
/// Builder for options shared by HTTP clients
/// </summary>
public interface IHttpOptionsBuilder<out TSelf> where TSelf : IHttpOptionsBuilder<TSelf>
{
    /// <summary>
    /// The rule is given the model tree and returns the method name to use.
    /// </summary>
    TSelf WithMethodNames(Func<IModelTree, string> methodNamesRule);

    TSelf WithDocumentation();

    TSelf WithOptionsObjectThreshold(int threshold);
}
