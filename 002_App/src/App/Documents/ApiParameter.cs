using Microsoft.OpenApi.Models;

namespace App.Documents
{
    /// <summary>
    /// Description starts empty, while Name, VariableName and the schema start null. Name is
    /// declared nullable.
    /// </summary>
    internal class ApiParameter
    {
        private string description = "";
        private Abstractions.ParamKind example;
        private bool isRequired;
        /// <summary>
        /// Null until a name clash gives the parameter its own variable name.
        /// </summary>
        private string style;
        private OpenApiSchema schema;
        private ParameterDetails range = new ParameterDetails();

        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }

        public string? Name { get; set; }

        public Abstractions.ParamKind Location
        {
            get
            {
                return example;
            }
            set
            {
                example = value;
            }
        }

        public bool IsRequired
        {
            get
            {
                return isRequired;
            }
            set
            {
                isRequired = value;
            }
        }

        public string VariableName
        {
            get
            {
                return style;
            }
            set
            {
                style = value;
            }
        }

        public OpenApiSchema Schema
        {
            get
            {
                return schema;
            }
            set
            {
                schema = value;
            }
        }

        /// <summary>
        /// Each parameter starts with its own new instance, so two parameters share one only if
        /// the same object is assigned to both.
        /// </summary>
        public ParameterDetails ReturnTypeAndSchema
        {
            get
            {
                return range;
            }
            set
            {
                range = value;
            }
        }
    }
}
