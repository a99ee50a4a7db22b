using System;
using Codegen.Angular;
using Codegen.Core;

namespace EvteNia.TypeScript.Angular.Shared.Options.Fluent
{
    /// <summary>
    /// Writes each listed status code with its behavior straight into the shared
    /// ErrorHandlingOptions.
    /// </summary>
    internal class ErrorHandlingBuilder : IErrorHandlingBuilder
    {
        private readonly ErrorHandlingOptions _options;
        public ErrorHandlingBuilder(ErrorHandlingOptions options)
        {
            _options = options ?? throw new ArgumentNullException(nameof(options));
        }
        public IErrorHandlingBuilder ReturnNullFor(params int[] statusCodes)
        {
            return SetBehavior(statusCodes, ImportMode.ReturnNull);
        }
        /// <summary>
        /// The generated handler hands the server's error body back in place of the result.
        /// </summary>
        public IErrorHandlingBuilder ReturnErrorFor(params int[] statusCodes)
        {
            return SetBehavior(statusCodes, ImportMode.ReturnEmptyObject);
        }
        public IErrorHandlingBuilder ThrowFor(params int[] statusCodes)
        {
            return SetBehavior(statusCodes, ImportMode.Throw);
        }
        private IErrorHandlingBuilder SetBehavior(int[] statusCodes, ImportMode behavior)
        {
            foreach (var statusCode in statusCodes)
                _options.SetBehavior(statusCode, behavior);
            return this;
        }
    }
}
