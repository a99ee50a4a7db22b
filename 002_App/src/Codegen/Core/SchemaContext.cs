using System;
using System.Collections.Generic;
using App.Documents;

namespace Codegen.Core
{
/// <summary>
/// Schema processing context.
/// </summary>
class SchemaContext
{
  /// <summary>
  /// Type name.
  /// </summary>
  string name;

  /// <summary>
  /// Gets the type name.
  /// </summary>
  public string GetName()
  {
    return this.name;
  }

  /// <summary>
  /// Sets the type name.
  /// </summary>
  public void SetName(System.String value)
  {
    this.name = value;
  }

  /// <summary>
  /// Original schema definition.
  /// </summary>
  Microsoft.OpenApi.Models.OpenApiSchema schema;

  /// <summary>
  /// Gets the original schema definition.
  /// </summary>
  public Microsoft.OpenApi.Models.OpenApiSchema GetSchema()
  {
    return this.schema;
  }

  /// <summary>
  /// Sets the original schema definition.
  /// </summary>
  public void SetSchema(Microsoft.OpenApi.Models.OpenApiSchema value)
  {
    this.schema = value;
  }

  /// <summary>
  /// Gets the generated type descriptor.
  /// </summary>
  public PathEntry GetDescriptor()
  {
    return this.descriptor;
  }

  /// <summary>
  /// Sets the generated type descriptor.
  /// </summary>
  public void SetDescriptor(PathEntry value)
  {
    this.descriptor = value;
  }

  /// <summary>
  /// Generated type descriptor.
  /// </summary>
  PathEntry descriptor;

  /// <summary>
  /// Gets the processed steps.
  /// </summary>
  public System.Collections.Generic.HashSet<System.String> GetTags()
  {
    return this.tags;
  }

  /// <summary>
  /// Sets the processed steps.
  /// </summary>
  public void SetTags(System.Collections.Generic.HashSet<System.String> value)
  {
    // Replacing the set discards every recorded step, so handlers guarded by these tags may run
    // again.
    this.tags = value;
  }

  /// <summary>
  /// Processed steps, to avoid handling a schema twice.
  /// </summary>
  System.Collections.Generic.HashSet<System.String> tags = new System.Collections.Generic.HashSet<System.String>();

  /// <summary>
  /// Gets whether the context has been handled.
  /// </summary>
  public System.Boolean IsHandled()
  {
    return this.handled;
  }

  /// <summary>
  /// Sets whether the context has been handled.
  /// </summary>
  public void SetHandled(System.Boolean value)
  {
    // Nothing in this class reads the flag. It is only stored for callers.
    this.handled = value;
  }

  /// <summary>
  /// Whether the context has been handled.
  /// </summary>
  System.Boolean handled;

  /// <summary>
  /// Creates a context for the given name and schema.
  /// </summary>
  public SchemaContext(System.String name, Microsoft.OpenApi.Models.OpenApiSchema schema)
  {
    this.SetName(name);
    this.SetSchema(schema);
    // The descriptor starts with the name in both Name and FullReference and no kind set. The base
    // type handler fills the kind in later.
    PathEntry entry = new PathEntry();
    entry.Name = name;
    entry.FullReference = name;
    this.SetDescriptor(entry);
  }
}
}
