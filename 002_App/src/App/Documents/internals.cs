/*
 * Declares contracts only, with no behaviour: interfaces that take OpenAPI schemas by name, find
 * and render an operation's body parameter, build HTTP call expressions as strings, and emit
 * generated service code for an operation, plus two small enums.
 */
namespace App.Documents
{
    internal interface SchemaNodeVisitor
    {
        /// <summary>
        /// The handler is a delegate, so the implementer decides when, or whether, it runs.
        /// </summary>
        void Configure(string name, System.Action<App.Reflection.Proxies.ExpressionWriter> handler);
    }
    
    /// <summary>
    /// Eight consecutive values from 0 to 7.
    /// </summary>
    internal enum Priority
    {
        Item0 = 0,
        Item1 = 1,
        Item2 = 2,
        Item3 = 3,
        Item4 = 4,
        Item5 = 5,
        Item6 = 6,
        Item7 = 7,
    }
    
    /// <summary>
    /// Five values from 0 to 4; other ints still cast but match no named member.
    /// </summary>
    internal enum ParameterLocation3
    {
        Stage0 = 0,
        Stage1 = 1,
        Stage2 = 2,
        Stage3 = 3,
        Stage4 = 4,
    }
}

namespace Codegen.Core
{
    internal interface IReferenceHandler
    {
        void RegisterReference(string name, Microsoft.OpenApi.Models.OpenApiSchema schema);
    }
    
    internal interface SimpleExtractor
    {
        void AssignSchema(string name, Microsoft.OpenApi.Models.OpenApiSchema schema);
    }
    
    internal interface IBodyParameterProvider
    {
        IParameter GetBodyParameter(IOperation operation);
        /// <summary>
        /// Pairs with GetBodyParameter: takes a parameter and parsed options and returns the body
        /// value as text.
        /// </summary>
        string ResolveBodyValue(IParameter parameter, ParametersParseResult options);
    }
    
    internal interface IFetchBuilder
    {
        /// <summary>
        /// Body and options default to null, so callers can omit either. C# bakes these defaults into
        /// each call when it compiles, so changing them needs the callers rebuilt.
        /// </summary>
        string BuildHttpCallExpression(string httpMethod, string returnType, string url, string body = null, string options = null);
        bool HasRequestBody(IOperation operation);
    }
    
    internal interface IServiceGenerator
    {
        /// <summary>
        /// Dispatch writes through the writer; the other members return strings instead.
        /// </summary>
        void Dispatch(App.Reflection.Proxies.ISourceWriter writer, IOperation operation, Codegen.Angular.InjectableBuilder builder, IPropertyFilter filter);
        string Describe(IOperation operation, Codegen.Angular.InjectableBuilder builder);
        string Render(IOperation operation, Codegen.Angular.InjectableBuilder builder);
        string BuildBody(IOperation operation, Codegen.Angular.InjectableBuilder builder);
        string BuildParameterList(IOperation operation, Codegen.Angular.InjectableBuilder builder);
        string BuildReturnType(IOperation operation, Codegen.Angular.InjectableBuilder builder);
    }
}
