using System;
using System.Collections.Generic;
using System.Linq;
using App.Documents;
using Codegen.Core;

namespace Codegen.Angular
{
/// <summary>
/// Handles allOf schema composition by recording the referenced base types.
/// </summary>
class AllOfHandler : IPropertyCollection
{
  readonly ISchemaRegistry registry;
  readonly IReferenceNamer referenceNamer;
  /// <summary>
  /// Handler priority.
  /// </summary>
  [System.Runtime.CompilerServices.SpecialName]
  public int Count()
  {
    // Ranks below BaseTypeHandler (1000) and ObjectPropertiesHandler (900), and above UnionHandler
    // (800).
    return 850;
  }

  /// <summary>
  /// Initializes the handler.
  /// </summary>
  public AllOfHandler(ISchemaRegistry registry, IReferenceNamer referenceNamer)
  {
    this.registry = registry;
    this.referenceNamer = referenceNamer;
  }

  /// <summary>
  /// Checks whether the schema is an unhandled allOf composition.
  /// </summary>
  public System.Boolean CanApply(SchemaContext context)
  {
    // The tag check makes this a one-time step for each context. A schema with no allOf, or an
    // empty allOf, never applies.
    return context.GetSchema().AllOf?.Count > 0 &&
        !context.GetTags().Contains("AllOfComposition");
  }

  /// <summary>
  /// Applies the allOf composition.
  /// </summary>
  public void Apply(SchemaContext context)
  {
    // Make sure the object definition exists
    if (context.GetDescriptor().ObjectInfo == null)
    {
      // Created here when the base type handler did not classify the schema as an object.
      context.GetDescriptor().ObjectInfo = new Document();
    }

    foreach (var subSchema in context.GetSchema()
        .AllOf)
    {
      // Inline sub-schemas without a reference are skipped. Their fields are not recorded by this
      // handler.
      if (subSchema.Reference != null)
      {
        var referenceId =
            subSchema.Reference.Id;

        // The first reference becomes the base type, further ones are collected
        if (context.GetDescriptor().ObjectInfo.Description == null)
        {
          // For allOf [A, B, inline], A becomes the base, Notes ends up as [B], and the inline
          // part is ignored. The order of allOf therefore decides the base.
          context.GetDescriptor().ObjectInfo.Description = referenceId;
        }
        else
        {
          var document = context.GetDescriptor().ObjectInfo;
          // The list is created lazily. With a single reference, Notes stays null.
          if (document.Notes == null)
          {
            document.Notes = new System.Collections.Generic.List<System.String>();
          }

          context.GetDescriptor().ObjectInfo.Notes
              .Add(referenceId);
        }
      }
    }
    // Mark as processed to avoid applying the composition again
    context.GetTags().Add("AllOfComposition");
  }
}
}
