using System;
using System.Collections.Generic;
using App.Documents;
using App.OpenApi;

namespace App.Reflection.Proxies
{
    /// <summary>
    /// The builder that generated models and files are written into. Each call registers one
    /// model or file, runs its configurator, and returns the builder for chaining; the out
    /// parameters hand back a handle that other models can refer to.
    /// </summary>
    internal interface SchemaDefinition
    {
        /// <summary>
        /// An interface known only by name.
        /// </summary>
        SchemaDefinition AddType(string name, Action<ExtractionSelector> builder, out EmittedMethod model);

        SchemaDefinition AddEnum(Type type, Action<IPrimitiveSchema> builder, out EmittedClass model);

        SchemaDefinition AddClass(Type type, Action<IOwnerSchema> builder, out EmittedNode model);

        /// <summary>
        /// Everything registered inside the callback goes below the given folder.
        /// </summary>
        SchemaDefinition AddDirectory(string prefix, Action<SchemaDefinition> builder);

        /// <summary>
        /// A file of free declarations.
        /// </summary>
        SchemaDefinition AddFile(string path, Action<DeclarationSet> define, out IResolverSource model);

        /// <summary>
        /// A class known only by name.
        /// </summary>
        SchemaDefinition AddFile(string name, Action<IEntitySchema> builder = null);

        SchemaDefinition AddFile(string name, Action<IEntitySchema> builder, out EmittedNode model);

        SchemaDefinition Build(Action<SchemaNodeVisitor> builder, out IServiceSource model);

        SchemaDefinition CreateEnum(string name, Action<IEnumSchema> builder, out EmittedClass model);

        /// <summary>
        /// A generic interface known only by name.
        /// </summary>
        SchemaDefinition CreateInterface(string name, Action<ISchemaNode> builder, out Builders.Properties.SchemaDefinition model);

        /// <summary>
        /// Closes a generic interface over the given type arguments, in order.
        /// </summary>
        SchemaDefinition ResolveDefinition(Builders.Properties.SchemaDefinition model, IEnumerable<IMetadataBag> types, out Builders.Properties.ResolvedDefinition result);
    }
}
