using Microsoft.OpenApi.Models;
using System.Collections.Generic;

namespace App.Documents
{
    /// <summary>
    /// All strings start empty and the parameter list and responses start as empty instances, so
    /// callers need not null-check them. The HTTP method and operation stay at their defaults
    /// until set.
    /// </summary>
    internal class Operation
    {
        private string operationId = "";
        private ResponseKind requestBody;
        private string summary = "";
        private string description = "";
        private string path = "";
        private string method = "";
        private bool isDeprecated;
        private List<ApiParameter> parameters = new List<ApiParameter>();
        private ParameterHolder responses = new ParameterHolder();
        private OpenApiOperation operation;

        public string GetOperationId()
        {
            return operationId;
        }

        public void SetOperationId(string value)
        {
            operationId = value;
        }

        public ResponseKind GetHttpMethod()
        {
            return requestBody;
        }

        public void SetHttpMethod(ResponseKind value)
        {
            requestBody = value;
        }

        public string GetSummary()
        {
            return summary;
        }

        public void SetSummary(string value)
        {
            summary = value;
        }

        public string GetDescription()
        {
            return description;
        }

        public void SetDescription(string value)
        {
            description = value;
        }

        public string GetPath()
        {
            return path;
        }

        public void SetPath(string value)
        {
            path = value;
        }

        /// <summary>
        /// The group the operation belongs to, taken from its first tag.
        /// </summary>
        public string GetGroup()
        {
            return method;
        }

        public void SetGroup(string value)
        {
            method = value;
        }

        public bool GetIsDeprecated()
        {
            return isDeprecated;
        }

        public void SetIsDeprecated(bool value)
        {
            isDeprecated = value;
        }

        /// <summary>
        /// Returns the live list; adding parameters through it changes this operation directly.
        /// </summary>
        public List<ApiParameter> GetParameters()
        {
            return parameters;
        }

        public void SetParameters(List<ApiParameter> value)
        {
            parameters = value;
        }

        /// <summary>
        /// Returns the held instance, so changes made through it are visible to every caller that
        /// shares this operation.
        /// </summary>
        public ParameterHolder GetResponses()
        {
            return responses;
        }

        public void SetResponses(ParameterHolder value)
        {
            responses = value;
        }

        /// <summary>
        /// The OpenApiOperation as read from the document, or null until SetOpenApiOperation is
        /// called.
        /// </summary>
        public OpenApiOperation GetOpenApiOperation()
        {
            return operation;
        }

        public void SetOpenApiOperation(OpenApiOperation value)
        {
            operation = value;
        }
    }
}
