/*
 * Registers schemas that the type mapper classifies as lightweight references and ignores every
 * other schema. RegisterReference takes the component path from the stored ReferenceV3 string or
 * rebuilds it from type and id. It then converts the OpenAPI reference type to TypeFlags, splits
 * off any external document part, and stores the result as a PathEntry in the schema registry
 * under the caller's reference string. The helpers keep no state, so the two injected services are
 * the only shared state.
 */
namespace Codegen.Angular
{
    using System;
    using System.ComponentModel;
    using App.Documents;
    using Codegen.Core;
    using Microsoft.OpenApi.Models;

    /// <summary>
    /// Builds and registers entries for lightweight component references
    /// </summary>
    internal class ComponentReferenceBuilder : IReferenceHandler
    {
        private readonly ISchemaRegistry schemaService;
        /// <summary>
        /// Decides which schemas this builder handles; only the LightweightReference kind gets past
        /// the first check.
        /// </summary>
        private readonly ISchemaTypeMapper schemaClassifier;

        public ComponentReferenceBuilder(ISchemaRegistry schemaService, ISchemaTypeMapper schemaClassifier)
        {
            this.schemaService = schemaService;
            this.schemaClassifier = schemaClassifier;
        }

        public void RegisterReference(string reference, OpenApiSchema schema)
        {
            // Only track lightweight references
            if (this.schemaClassifier.DetermineKind(schema) != SchemaKind.LightweightReference)
            {
                // Returning quietly here lets callers pass every schema without filtering first.
                return;
            }

            var openApiRef = schema.Reference;
            if (string.IsNullOrEmpty(openApiRef.Id))
            {
                // The id is checked first because both the rebuilt path and ReferenceId depend on
                // it.
                throw new ArgumentException("Reference Id cannot be null or empty");
            }

            // Use the ReferenceV3 if available, otherwise construct it from type and id
            string componentPath = !string.IsNullOrEmpty(openApiRef.ReferenceV3) ? openApiRef.ReferenceV3 : this.BuildComponentPath(openApiRef.Type, openApiRef.Id);

            var schemaRef = new ChoiceItem();
            schemaRef.Code = componentPath;
            // The type is mapped even when ReferenceV3 supplied the path, so a reference with no
            // Type still throws ArgumentException here, and a type outside the nine mapped values
            // throws NotSupportedException.
            schemaRef.ReferenceType = this.MapReferenceType(openApiRef.Type);
            schemaRef.ReferenceId = openApiRef.Id;
            // For "common.yaml#/components/schemas/Pet", IsExternal is true and ExternalResource
            // is "common.yaml"; for "#/components/schemas/Pet" they are false and null.
            schemaRef.IsExternal = this.IsExternalReference(componentPath);
            schemaRef.ExternalResource = this.GetExternalResource(componentPath);
            schemaRef.IsNullable = schema.Nullable;

            var serviceSchema = new PathEntry();
            serviceSchema.Name = NameHelper.GetNameFromReference(reference);
            serviceSchema.FullReference = reference;
            serviceSchema.Info = SchemaKind.LightweightReference;
            serviceSchema.ReferenceInfo = schemaRef;
            this.schemaService.Register(reference, serviceSchema, schema);
        }

        /// <summary>
        /// Maps OpenApi reference type to TypeFlags
        /// </summary>
        /// <param name="openApiReferenceType">OpenApi reference type</param>
        /// <returns>TypeFlags</returns>
        private TypeFlags MapReferenceType(ReferenceType? openApiReferenceType)
        {
            if (!openApiReferenceType.HasValue)
            {
                throw new ArgumentException("Reference Type cannot be null");
            }

            // Each listed ReferenceType maps to the TypeFlags member of the same name; any other
            // value throws NotSupportedException.
            return openApiReferenceType.Value switch
            {
                ReferenceType.Schema => TypeFlags.Schema,
                ReferenceType.Parameter => TypeFlags.Parameter,
                ReferenceType.Response => TypeFlags.Response,
                ReferenceType.Example => TypeFlags.Example,
                ReferenceType.RequestBody => TypeFlags.RequestBody,
                ReferenceType.Header => TypeFlags.Header,
                ReferenceType.SecurityScheme => TypeFlags.SecurityScheme,
                ReferenceType.Link => TypeFlags.Link,
                ReferenceType.Callback => TypeFlags.Callback,
                _ => throw new System.NotSupportedException($"Unsupported reference type: {openApiReferenceType}")
            };
        }

        /// <summary>
        /// Builds a component path for an OpenAPI reference
        /// </summary>
        /// <param name="referenceType">Reference type</param>
        /// <param name="id">Reference ID</param>
        /// <returns>Component path</returns>
        private string BuildComponentPath(ReferenceType? referenceType, string id)
        {
            if (!referenceType.HasValue)
            {
                throw new ArgumentException("Reference Type cannot be null");
            }

            var collection = this.GetComponentCollection(referenceType.Value);
            // For ReferenceType.Schema and id "Pet" this yields "#/components/schemas/Pet", the
            // local form that IsExternalReference treats as internal.
            return $"#/components/{collection}/{id}";
        }

        /// <summary>
        /// Maps OpenApi reference type to a component collection
        /// </summary>
        /// <param name="referenceType">OpenApi reference type</param>
        /// <returns>Component collection name</returns>
        private string GetComponentCollection(ReferenceType referenceType)
        {
            // Collection names follow the keys of the OpenAPI 3 components object, so RequestBody
            // becomes "requestBodies".
            return referenceType switch
            {
                ReferenceType.Schema => "schemas",
                ReferenceType.Parameter => "parameters",
                ReferenceType.Response => "responses",
                ReferenceType.Example => "examples",
                ReferenceType.RequestBody => "requestBodies",
                ReferenceType.Header => "headers",
                ReferenceType.SecurityScheme => "securitySchemes",
                ReferenceType.Link => "links",
                ReferenceType.Callback => "callbacks",
                _ => throw new System.NotSupportedException($"Unsupported reference type: {referenceType}")
            };
        }

        private bool IsExternalReference(string reference)
        {
            if (string.IsNullOrEmpty(reference))
            {
                return false;
            }

            // Any non-empty path not starting with "#/" counts as external, including a bare file
            // name with no fragment.
            return !reference.StartsWith("#/");
        }

        private string GetExternalResource(string reference)
        {
            if (string.IsNullOrEmpty(reference) || reference.StartsWith("#/"))
            {
                return null;
            }

            // The first '#' separates the document from the fragment; with none, the whole string
            // is the external resource, so "pet.yaml" stays "pet.yaml".
            var hashIndex = reference.IndexOf('#');
            if (hashIndex == -1)
            {
                return reference;
            }

            return reference.Substring(0, hashIndex);
        }
    }
}
