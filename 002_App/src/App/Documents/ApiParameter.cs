using Microsoft.OpenApi.Models;

namespace App.Documents
{
    /// <summary>
    /// Description and style start empty, while Name and the schema start null. Name is the only
    /// member exposed as a property and is declared nullable.
    /// </summary>
    internal class ApiParameter
    {
        private string description = "";
        private ParameterLocation3 example;
        private bool isRequired;
        private string style = "";
        private OpenApiSchema schema;
        private ParameterDetails range = new ParameterDetails();

        public string GetDescription()
        {
            return description;
        }

        public void SetDescription(string value)
        {
            description = value;
        }

        public string? Name { get; set; }

        public ParameterLocation3 GetExample()
        {
            return example;
        }

        public void SetExample(ParameterLocation3 value)
        {
            example = value;
        }

        public bool GetIsRequired()
        {
            return isRequired;
        }

        public void SetIsRequired(bool value)
        {
            isRequired = value;
        }

        public string GetStyle()
        {
            return style;
        }

        public void SetStyle(string value)
        {
            style = value;
        }

        public OpenApiSchema GetSchema()
        {
            return schema;
        }

        public void SetSchema(OpenApiSchema value)
        {
            schema = value;
        }

        /// <summary>
        /// Each parameter starts with its own new instance, so two parameters share one only if
        /// SetRange passes the same object.
        /// </summary>
        public ParameterDetails GetRange()
        {
            return range;
        }

        public void SetRange(ParameterDetails value)
        {
            range = value;
        }
    }
}
