/*
 * Wraps another ISchemaAttributor. When the type mapper classifies a schema that has oneOf or
 * anyOf as Object, the inner attributor sees that schema with both lists removed. The lists are
 * cleared on the shared schema instance for the duration of the inner call and restored in a
 * finally block, so they come back even if that call throws. Anything else reading the schema
 * during the call also sees them cleared. All other schemas pass through unchanged.
 */
namespace Codegen.Angular
{
    using System;
    using App.Documents;
    using Codegen.Core;
    using Microsoft.OpenApi.Models;

    internal class UnionSchemaUnwrapper : ISchemaAttributor
    {
        private readonly ISchemaTypeMapper typeMapper;
        private readonly ISchemaAttributor inner;
        public UnionSchemaUnwrapper(ISchemaTypeMapper typeMapper, ISchemaAttributor inner)
        {
            this.typeMapper = typeMapper;
            this.inner = inner;
        }

        public void ProcessSchema(string name, OpenApiSchema schema)
        {
            if (schema.OneOf?.Count > 0 || schema.AnyOf?.Count > 0)
            {
                var kind = typeMapper.DetermineKind(schema);
                if (kind == SchemaKind.Object)
                {
                    var oneOf = schema.OneOf;
                    var anyOf = schema.AnyOf;
                    schema.OneOf = null;
                    schema.AnyOf = null;
                    try
                    {
                        inner.ProcessSchema(name, schema);
                    }
                    finally
                    {
                        schema.OneOf = oneOf;
                        schema.AnyOf = anyOf;
                    }
                    return;
                }
            }
            inner.ProcessSchema(name, schema);
        }
    }
}
