using System;
using System.Collections.Generic;
using System.Linq;
using App.Documents;
using Codegen.Angular;
using Codegen.Core;
using Microsoft.OpenApi.Models;

namespace Builders.Properties
{
    /// <summary>
    /// Generates TypeScript interfaces for OpenAPI object schemas
    /// Implements the main interface generation with properties and metadata support
    /// </summary>
    internal class ClassSchemaGenerator : SchemaGeneratorBase
    {
        /// <summary>
        /// This generator accepts every schema without allOf, so schemas with allOf need another
        /// generator.
        /// </summary>
        public override int Priority => 100; // High priority for complex schema generation

        public ClassSchemaGenerator(
            ISchemaRegistry typeRegistry,
            ISchemaTypeMapper typeKindDetermination,
            IReferenceNamer schemaUtility) : base(typeRegistry, typeKindDetermination, schemaUtility)
        {
        }

        /// <summary>
        /// Checks if this generator can process the given schema as a simple interface
        /// </summary>
        /// <param name="schemaRef">Schema reference path</param>
        /// <param name="schema">OpenAPI schema data</param>
        /// <returns>True if schema can be handled by this generator</returns>
        public override bool CanHandle(string schemaRef, OpenApiSchema schema)
        {
            // Skip schemas that have allOf compositions
            if (schema.AllOf?.Count > 0)
                return false;

            // Accept all other schemas
            return true;
        }

        /// <summary>
        /// Generates TypeScript interface from OpenAPI schema
        /// </summary>
        /// <param name="schemaRef">Schema reference path for interface name generation</param>
        /// <param name="schema">OpenAPI schema to process</param>
        public override void GenerateType(string schemaRef, OpenApiSchema schema)
        {
            // Generate TypeScript-appropriate interface name
            string interfaceName = ResolveSchemaReference(schemaRef, schema);
            
            // Track all properties that support expansion based on x-expandableFields extension
            var expandableFields = GetExpandableFields(schema);
            
            var typeDetails = new Document
            {
                // Build property details dictionary during schema processing
                Sections = BuildProperties(schema, interfaceName, expandableFields),
                
                // Collect required property names
                Keys = schema.Required?.ToList() ?? new List<string>(),

                // Additional properties support
                AdditionalPropertiesAllowed = ResolveAdditionalPropertiesFlag(schema),
                AdditionalPropertiesType = GetAdditionalPropertiesTypeName(schema),

                MinProperties = schema.MinProperties, // Add property count validation
                MaxProperties = schema.MaxProperties,
                DefaultValue = ConvertDefaultValue(schema.Default),
                IsNullable = schema.Nullable,

                // Discriminator support (for union type guards)
                Discriminator = BuildDiscriminator(schema)
            };
            
            // Create type registration and add it to the registry
            var typeRegistration = new PathEntry
            {
                Name = interfaceName,
                FullReference = schemaRef,
                Info = SchemaKind.Object,
                ObjectInfo = typeDetails,
            };
            
            // The entry is keyed by the original schemaRef, not the sanitized name, so lookups
            // must use the reference path.
            TypeRegistry.Register(schemaRef, typeRegistration, schema);
        }
    }
}
