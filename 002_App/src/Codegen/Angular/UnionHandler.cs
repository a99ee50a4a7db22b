/*
 * Handles schemas with oneOf or anyOf variants once per context, guarded by the UnionConstraints
 * tag. Apply branches on the kind already stored in the descriptor's Info. An Object kind is
 * marked explicit and gets a union definition, and its oneOf variants are passed to the type
 * mapper. A Union kind gets a union definition and has its oneOf and then its anyOf variants
 * passed to the type mapper.
 */
using System;
using System.Linq;
using App.Documents;
using Codegen.Core;

namespace Codegen.Angular
{
    /// <summary>
    /// Handles oneOf/anyOf union schemas.
    /// </summary>
    class UnionHandler : IPropertyCollection
    {
        readonly ISchemaRegistry registry;
        readonly ISchemaTypeMapper typeMapper;
        /// <summary>
        /// Handler priority.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public int Count()
        {
            // Lower than the 1000, 900 and 850 returned by the base type, object properties and
            // allOf handlers.
            return 800;
        }

        /// <summary>
        /// Initializes the handler.
        /// </summary>
        public UnionHandler(ISchemaRegistry registry, ISchemaTypeMapper typeMapper)
        {
            this.registry = registry;
            this.typeMapper = typeMapper;
        }

        /// <summary>
        /// Checks whether the schema is an unhandled oneOf/anyOf union.
        /// </summary>
        public System.Boolean CanApply(SchemaContext context)
        {
            // An empty oneOf or anyOf list counts as absent, and the null-conditional Count makes
            // a null list compare as false.
            return (context.GetSchema().OneOf?.Count > 0 ||
                    context.GetSchema().AnyOf?.Count > 0) &&
                   !context.GetTags().Contains("UnionConstraints");
        }

        /// <summary>
        /// Applies the oneOf/anyOf union.
        /// </summary>
        public void Apply(SchemaContext context)
        {
            // Info is read here, not computed, so it must already be set; with any other kind, or
            // none, neither branch runs.
            if (context.GetDescriptor().Info == SchemaKind.Object)
            {
                context.GetDescriptor().IsExplicit = true;

                // Make sure the union definition exists
                if (context.GetDescriptor().UnionInfo == null)
                {
                    context.GetDescriptor().UnionInfo = new TableLayout();
                }

                // Handle oneOf
                var oneOfSchemas =
                    context.GetSchema().OneOf;
                // A null oneOf list is replaced by an empty sequence, so the loop simply runs zero
                // times.
                foreach (var variant in oneOfSchemas ?? System
                        .Linq.Enumerable.Empty<Microsoft.OpenApi.Models.OpenApiSchema>())
                {
                    this.typeMapper.DetermineKind(variant);
                }
            }
            else if (context.GetDescriptor().Info == SchemaKind.Union)
            {
                // Make sure the union definition exists
                if (context.GetDescriptor().UnionInfo == null)
                {
                    context.GetDescriptor().UnionInfo = new TableLayout();
                }

                // Handle oneOf first
                var oneOfSchemas =
                    context.GetSchema().OneOf;
                foreach (var variant in oneOfSchemas ?? System
                        .Linq.Enumerable.Empty<Microsoft.OpenApi.Models.OpenApiSchema>())
                {
                    this.typeMapper.DetermineKind(variant);
                }

                // Then anyOf
                var anyOfSchemas = context.GetSchema().AnyOf;
                foreach (var variant in anyOfSchemas ?? System
                        .Linq.Enumerable.Empty<Microsoft.OpenApi.Models.OpenApiSchema>())
                {
                    this.typeMapper.DetermineKind(variant);
                }
            }

            // The tag is added for every kind, so CanApply returns false afterwards even when
            // neither branch ran.
            context.GetTags().Add("UnionConstraints");
        }
    }
}
