/*
 * Runs a schema through a fixed set of handlers that share one SchemaContext. If no handler marks
 * the context handled, it registers the context's name and descriptor itself. Handlers run in
 * order of descending Count(), not in the order they are listed.
 */
namespace Codegen.Angular
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using App.Documents;
    using Codegen.Core;
    using Microsoft.OpenApi.Models;

    internal class SchemaProcessingPipeline : ISchemaAttributor
    {
        private readonly ISchemaRegistry registry;
        private readonly List<IPropertyCollection> handlers;
        public SchemaProcessingPipeline(ISchemaRegistry registry, ISchemaTypeMapper typeMapper, IReferenceNamer referenceNamer)
        {
            this.registry = registry;
            handlers = new List<IPropertyCollection>
            {
                new BaseTypeHandler(typeMapper),
                new ObjectPropertiesHandler(registry, typeMapper, referenceNamer),
                new AllOfHandler(registry, referenceNamer),
                new UnionHandler(registry, typeMapper)
            };
            // OrderByDescending is a stable sort, so handlers with equal counts keep the listed
            // order.
            handlers = handlers.OrderByDescending(handler => handler.Count()).ToList();
        }
        public void ProcessSchema(string name, OpenApiSchema schema)
        {
            var context = new SchemaContext(name, schema);
            // Every applicable handler runs, not just the first, and each sees what earlier ones
            // changed in the context.
            foreach (var handler in handlers)
            {
                if (handler.CanApply(context))
                {
                    handler.Apply(context);
                }
            }
            if (!context.IsHandled())
            {
                registry.Register(context.GetName(), context.GetDescriptor());
                context.SetHandled(true);
            }
        }
    }
}
