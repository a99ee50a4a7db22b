using System;
using System.Collections.Generic;
using EvteNia.OpenApi.Models;

namespace Codegen.Core
{
    /// <summary>
    /// Enabled flag and operation and header filters for a generation target
    /// </summary>
    internal class FilterOptions
    {
        /// <summary>
        /// Whether the generation target is enabled
        /// </summary>
        public bool Enabled { get; set; }
        
        /// <summary>
        /// Operation filter function
        /// </summary>
        public Func<IOperationContext, bool> OperationFilter { get; set; }
        
        /// <summary>
        /// Header filter function
        /// </summary>
        public Func<IHeaderFilterContext, bool> HeaderFilter { get; set; }

        /// <summary>
        /// CLR type to generate for each (OpenAPI type, format) pair
        /// </summary>
        public Dictionary<(string OpenApiType, string Format), Type> TypeMappings { get; set; } = new Dictionary<(string OpenApiType, string Format), Type>();

        /// <summary>
        /// The primitive a type mapping types the pair as, or null when no mapping names the pair
        /// </summary>
        public string MappedTypeName(string openApiType, string format)
        {
            return TypeMappings.TryGetValue((openApiType, format), out Type mapped) ? Codegen.Angular.SchemaNameHelper.MappedTypeName(mapped) : null;
        }
    }
}
