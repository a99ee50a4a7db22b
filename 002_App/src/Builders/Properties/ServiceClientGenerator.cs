/*
 * Wraps the JsDoc base builders for Angular services. Operation comments pass a parameters result
 * through, and the counted variant fills that result from the operation's own parameters. The
 * service class comment gets fixed decorator text, and the returns comment gets no parameters
 * result.
 */
using System.Linq;
using Abstractions;
using Codegen.Angular;
using Codegen.Core;

namespace Builders.Properties
{
    /// <summary>
    /// Builds doc comments for Angular service classes and operations
    /// </summary>
    internal class ServiceClientGenerator : JsDocGenerator, ITypeNameBuilder
    {
        public ServiceClientGenerator(IEnumerableTypeBuilder typeBuilder) : base(typeBuilder)
        {
        }

        /// <summary>
        /// Passes the required and the optional parameter counts; with two required and one
        /// optional parameter these are 2 and 1.
        /// </summary>
        public string BuildOperationWithCounts(IOperation operation, InjectableBuilder options)
        {
            var parametersResult = new ParametersParseResult();
            // A null operation or null parameter list leaves both counts at their defaults, and
            // the base call is still made.
            if (operation?.GetParameters() != null)
            {
                parametersResult.SetRequiredParameterCount(operation.GetParameters().Count(p => p.IsRequired()));
                // The two predicates split the list, so the two counts add up to the number of
                // parameters.
                parametersResult.SetOptionalParameterCount(operation.GetParameters().Count(p => !p.IsRequired()));
            }
            return base.BuildOperationComment(operation, options, parametersResult);
        }

        public string BuildOperation(IOperation operation, InjectableBuilder options, ParametersParseResult parametersResult)
        {
            return base.BuildOperationComment(operation, options, parametersResult);
        }

        public string BuildServiceClass(CodeSettings settings, InjectableBuilder options)
        {
            // Both decorator lines are passed as one string, joined by a newline.
            var decorators = "@injectable\n@providedIn 'root'";
            return base.BuildServiceComment(settings, options, decorators);
        }

        public string BuildOperationWithoutResult(IOperation operation, InjectableBuilder options)
        {
            return base.BuildReturnsComment(operation, options);
        }
    }
}
