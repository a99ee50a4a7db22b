/*
 * Implementers write only the four AddPlaceholder overloads, which differ by how the type is
 * identified; every alias forwards to the overload with matching parameters. Each call returns the
 * writer, so bindings chain, e.g. AddPlaceholder("$paramObjValueType", "unknown") takes the string
 * overload with no resolver sources.
 */
using System;

namespace App.Reflection.Proxies;

/// <summary>
/// Binds the $placeholders of a type template to what is written in their place. AddPlaceholder
/// is the one operation; Bind, SetPlaceholder, WriteProperty, Add, Import and AddReference are
/// other names for it, so every form lands in the same replacement list.
/// </summary>
interface ExpressionWriter
{
    /// <summary>
    /// Binds to a registered model handle, such as one SchemaDefinition returns through an out
    /// parameter.
    /// </summary>
    ExpressionWriter AddPlaceholder(string placeholder, IMetadataBag type);

    /// <summary>
    /// Binds to a template type given as a service source, the handle kind that
    /// SchemaDefinition.Build returns.
    /// </summary>
    ExpressionWriter AddPlaceholder(string placeholder, IServiceSource templateType);

    /// <summary>
    /// Binds to a CLR Type; an ItemRef can stand here for a type known only by name.
    /// </summary>
    ExpressionWriter AddPlaceholder(string placeholder, Type type);

    /// <summary>
    /// Binds a type by name; the resolver sources are the files that declare it, to be imported.
    /// </summary>
    ExpressionWriter AddPlaceholder(string placeholder, string typeName, params IResolverSource[] customFiles);

    /// <summary>
    /// The aliases are default interface methods, so an implementing class exposes them only
    /// through an ExpressionWriter-typed reference.
    /// </summary>
    ExpressionWriter Bind(string placeholder, IMetadataBag type) => AddPlaceholder(placeholder, type);

    ExpressionWriter Bind(string placeholder, IServiceSource templateType) => AddPlaceholder(placeholder, templateType);

    ExpressionWriter Bind(string placeholder, Type type) => AddPlaceholder(placeholder, type);

    /// <summary>
    /// The params array is forwarded as is, so Bind("$x", "Foo") passes an empty array to the
    /// named-type overload.
    /// </summary>
    ExpressionWriter Bind(string placeholder, string typeName, params IResolverSource[] customFiles) => AddPlaceholder(placeholder, typeName, customFiles);

    ExpressionWriter SetPlaceholder(string placeholder, IMetadataBag type) => AddPlaceholder(placeholder, type);

    ExpressionWriter SetPlaceholder(string placeholder, IServiceSource templateType) => AddPlaceholder(placeholder, templateType);

    ExpressionWriter SetPlaceholder(string placeholder, Type type) => AddPlaceholder(placeholder, type);

    ExpressionWriter SetPlaceholder(string placeholder, string typeName, params IResolverSource[] customFiles) => AddPlaceholder(placeholder, typeName, customFiles);

    ExpressionWriter WriteProperty(string placeholder, IMetadataBag type) => AddPlaceholder(placeholder, type);

    ExpressionWriter WriteProperty(string placeholder, IServiceSource templateType) => AddPlaceholder(placeholder, templateType);

    ExpressionWriter WriteProperty(string placeholder, Type type) => AddPlaceholder(placeholder, type);

    ExpressionWriter WriteProperty(string placeholder, string typeName, params IResolverSource[] customFiles) => AddPlaceholder(placeholder, typeName, customFiles);

    ExpressionWriter Add(string placeholder, IMetadataBag type) => AddPlaceholder(placeholder, type);

    ExpressionWriter Add(string placeholder, IServiceSource templateType) => AddPlaceholder(placeholder, templateType);

    ExpressionWriter Add(string placeholder, Type type) => AddPlaceholder(placeholder, type);

    ExpressionWriter Add(string placeholder, string typeName, params IResolverSource[] customFiles) => AddPlaceholder(placeholder, typeName, customFiles);

    /// <summary>
    /// Import adds a placeholder binding like the others; imported files come only from the
    /// resolver sources passed.
    /// </summary>
    ExpressionWriter Import(string placeholder, IMetadataBag type) => AddPlaceholder(placeholder, type);

    ExpressionWriter Import(string placeholder, IServiceSource templateType) => AddPlaceholder(placeholder, templateType);

    ExpressionWriter Import(string placeholder, Type type) => AddPlaceholder(placeholder, type);

    ExpressionWriter Import(string placeholder, string typeName, params IResolverSource[] customFiles) => AddPlaceholder(placeholder, typeName, customFiles);

    ExpressionWriter AddReference(string placeholder, IMetadataBag type) => AddPlaceholder(placeholder, type);

    ExpressionWriter AddReference(string placeholder, IServiceSource templateType) => AddPlaceholder(placeholder, templateType);

    ExpressionWriter AddReference(string placeholder, Type type) => AddPlaceholder(placeholder, type);

    /// <summary>
    /// Overloads are chosen by the second argument's static type, so a bare null there is ambiguous
    /// and fails to compile.
    /// </summary>
    ExpressionWriter AddReference(string placeholder, string typeName, params IResolverSource[] customFiles) => AddPlaceholder(placeholder, typeName, customFiles);
}
