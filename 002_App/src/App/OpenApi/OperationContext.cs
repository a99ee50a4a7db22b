/*
 * OperationContext holds one HTTP operation for the generated description. Some values are
 * auto-properties and others are paired getter and setter methods. Through the explicit
 * IOperationContext implementation it reports its HTTP verb as an upper-case string mapped from
 * the stored method value. That implementation is how operation filters set through the options
 * builder see it.
 */
using System.Collections.Generic;
using Microsoft.OpenApi.Models;
using EvteNia.OpenApi.Models;
using App.Documents;
using ResponseKind = Codegen.Core.PropertyKind;

namespace App.OpenApi {
    /// <summary>
    /// One HTTP operation with its path, tags, parameters, response and source OpenAPI operation.
    /// </summary>
    internal class OperationContext
        : IOperationContext {
        /// <summary>
        /// OperationId, Path and ServiceTag start as empty strings.
        /// </summary>
        public string OperationId { get; set; } = string.Empty;

        public ResponseKind Method() {
            return this.method;
        }

        public void Method(ResponseKind value) {
            this.method = value;
        }

        public string Path { get; set; } = string.Empty;
        public string ServiceTag { get; set; } = string.Empty;
        public string Summary() {
            return this.summary;
        }

        public void Summary(string value) {
            this.summary = value;
        }

        public string Description() {
            return this.description;
        }

        public void Description(string value) {
            this.description = value;
        }
        public System.Collections.Generic.List<ApiParameter> Parameters() {
            return this.parameters;
        }

        public void Parameters(System.Collections.Generic.List<ApiParameter> value) {
            this.parameters = value;
        }
        public ParameterHolder Response() {
            return this.response;
        }

        public void Response(ParameterHolder value) {
            this.response = value;
        }

        public OpenApiOperation Operation() {
            return this.operation;
        }

        public void Operation(OpenApiOperation value) {
            this.operation = value;
        }

        /// <summary>
        /// Until Method(value) is called, this holds ResponseKind's default value, and HttpMethod
        /// reports whatever verb that value maps to.
        /// </summary>
        private ResponseKind method;

        /// <summary>
        /// Reachable only through an IOperationContext reference. Its value is computed from the
        /// method on each read.
        /// </summary>
        string IOperationContext.HttpMethod { get { return GetHttpMethodName(this.Method()); } }
        /// <summary>
        /// Any value outside the eight listed cases, such as an integer cast to ResponseKind,
        /// yields "UNKNOWN".
        /// </summary>
        private static string GetHttpMethodName(ResponseKind method) {
            switch (method) {
                case ResponseKind.Get: return "GET";
                case ResponseKind.Post: return "POST";
                case ResponseKind.Put: return "PUT";
                case ResponseKind.Delete: return "DELETE";
                case ResponseKind.Options: return "OPTIONS";
                case ResponseKind.Head: return "HEAD";
                case ResponseKind.Patch: return "PATCH";
                case ResponseKind.Trace: return "TRACE";
                default: return "UNKNOWN";
            }
        }
        /// <summary>
        /// Stays null until Operation(value) is called, unlike summary and description, which start
        /// empty.
        /// </summary>
        private OpenApiOperation operation;
        private string summary = "";
        private string description = "";
        private System.Collections.Generic.List<ApiParameter> parameters = new System.Collections.Generic.List<ApiParameter>();
        /// <summary>
        /// Response defaults to an empty holder, so readers need not check for null.
        /// </summary>
        private ParameterHolder response = new ParameterHolder();
    }
}
