using System;
using System.Linq;
using App.Documents;
using Codegen.Core;

namespace Codegen.Angular
{
/// <summary>
/// Determines the base kind of a schema and prepares its definition.
/// </summary>
class BaseTypeHandler : IPropertyCollection
{
  readonly ISchemaTypeMapper typeMapper;
  /// <summary>
  /// Handler priority.
  /// </summary>
  [System.Runtime.CompilerServices.SpecialName]
  public int Count()
  {
    // The highest rank shown, so the kind is set before the other handlers read Info().
    return 1000;
  }

  /// <summary>
  /// Initializes the handler.
  /// </summary>
  public BaseTypeHandler(ISchemaTypeMapper typeMapper)
  {
    this.typeMapper = typeMapper;
  }

  /// <summary>
  /// Checks whether the base type has not been handled yet.
  /// </summary>
  public System.Boolean CanApply(SchemaContext context)
  {
    return !context.GetTags().Contains("BaseType");
  }

  /// <summary>
  /// Sets the schema kind and creates the matching definition.
  /// </summary>
  public void Apply(SchemaContext context)
  {
    var schemaKind =
        this.typeMapper.DetermineKind(context.GetSchema());

    // Written before the switch, so Alias and Primitive still get a kind even though they get no
    // definition below.
    context.GetDescriptor().Info = schemaKind;

    // Only Object, Array and Union get a definition container. Any other kind leaves all three
    // unset.
    switch (schemaKind)
    {
      case SchemaKind.Object:
        context.GetDescriptor()
            .ObjectInfo = new Document();
        break;
      case SchemaKind.Array:
        context.GetDescriptor().ArrayInfo = new ValidationRule();
        break;
      case SchemaKind.Union:
        context.GetDescriptor().UnionInfo = new TableLayout();
        break;
    }

    // Marks the step as done so CanApply returns false on later passes.
    context.GetTags().Add("BaseType");
  }
}
}
