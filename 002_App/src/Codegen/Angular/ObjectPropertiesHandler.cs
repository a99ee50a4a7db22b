using System;
using System.Linq;
using App.Documents;
using Builders.Properties;
using Codegen.Core;

namespace Codegen.Angular
{
/// <summary>
/// Converts the properties of object schemas.
/// </summary>
class ObjectPropertiesHandler : IPropertyCollection
{
  readonly SchemaGeneratorBase generator;
  /// <summary>
  /// Handler priority.
  /// </summary>
  [System.Runtime.CompilerServices.SpecialName]
  public int Count()
  {
    return 900;
  }

  /// <summary>
  /// Initializes the handler.
  /// </summary>
  public ObjectPropertiesHandler(ISchemaRegistry registry, ISchemaTypeMapper typeMapper, IReferenceNamer referenceNamer)
  {
    var checker = referenceNamer;
    this.generator = new ClassSchemaGenerator(registry, typeMapper, checker);
  }

  /// <summary>
  /// Checks whether the schema is an object or has properties that were not handled yet.
  /// </summary>
  public System.Boolean CanApply(SchemaContext context)
  {
    // Also applies to non-object kinds that declare properties, such as a union with properties.
    // Those get an object definition created below.
    if (context.GetDescriptor().Info == SchemaKind.Object || context.GetSchema().Properties?.Count > 0)
    {
      return !context.GetTags()
          .Contains("ObjectProperties");
    }

    return false;
  }

  /// <summary>
  /// Converts the object properties, required fields and additional properties.
  /// </summary>
  public void Apply(SchemaContext context)
  {
    // Make sure the object definition exists
    if (context.GetDescriptor().ObjectInfo == null)
    {
      // Needed when the schema was not classified as Object but has properties.
      context.GetDescriptor().ObjectInfo = new Document();
    }

    if (context.GetSchema().Properties != null)
    {
      // Convert each property
      foreach (var property in
          context.GetSchema().Properties)
      {
        var section = new Section();
        section.Name = this.GetTypeName(property.Value);
        // Expanded marks a required property. A missing Required list counts as not required.
        section.IsRequired =
            context.GetSchema().Required?.Contains(property
                  .Key) ?? false;
        section.IsNullable = property.Value.Nullable;
        section.Description = property.Value.Description;
        section.Format = property.Value.Format;
        section.DefaultValue = property.Value.Default;

        // The indexer overwrites any earlier section stored under the same property key instead of
        // throwing.
        context.GetDescriptor().ObjectInfo.Sections
            [property.Key] = section;
      }
    }

    // Convert the required fields
    if (context.GetSchema().Required != null)
    {
      // The required names are copied as given, including names with no matching property.
      context.GetDescriptor().ObjectInfo
          .Keys = context.GetSchema().Required.ToList();
    }

    // Mark objects that allow additional properties
    if (context.GetSchema().AdditionalProperties != null)
    {
      // Any non-null AdditionalProperties sets the flag. Its content is not inspected.
      context.GetDescriptor().ObjectInfo.AdditionalPropertiesAllowed = true;
    }

    // Mark as processed
    context.GetTags().Add("ObjectProperties");
  }

  // Maps a property schema to its type name
  string GetTypeName(Microsoft.OpenApi.Models.OpenApiSchema schema)
  {
    // A reference wins over Type, so a referenced schema is named by its id whatever its type.
    if (schema.Reference != null)
    {
      return schema.Reference.Id;
    }

    if (schema.Type == "string")
    {
      return "string";
    }

    if (schema.Type == "number" || schema.Type == "integer")
    {
      // Keeps integer and number apart instead of collapsing both into one name.
      return schema.Type;
    }

    if (schema.Type == "boolean")
    {
      return "boolean";
    }

    if (schema.Type == "array")
    {
      return "array";
    }

    if (schema.Type == "object")
    {
      return "object";
    }

    // A null or unrecognised Type, such as a bare composition, maps to "any".
    return "any";
  }
}
}
