using Abstractions;
using App.Documents;

namespace TypeScriptGeneration
{
    /// <summary>
    /// Walks down nested array schemas and reports what the innermost element type is, with how
    /// many array levels were crossed to reach it.
    /// </summary>
    internal class ArrayElementAnalyzer : ITypeResolver
    {
        public AnalysisResult Analyze(PathEntry schema, ComponentsModel components)
        {
            // A missing entry or one with no item schema yields an empty result at depth 0, so
            // callers can tell "nothing to analyse" apart from a bare array.
            if (schema?.ArrayInfo == null)
            {
                 return AnalysisResult.CreateEmpty();
            } 

            return Analyze(schema, components, 0);
        }
        
        /// <summary>
        /// Depth counts the array levels already descended; each step into an item schema adds one.
        /// </summary>
        private AnalysisResult Analyze(PathEntry schema, ComponentsModel components, int depth)
        {
            // Reached from the recursive call only when the node has no item schema; the node
            // itself is then reported at the current depth.
            if (schema?.ArrayInfo == null)
            {
                return new AnalysisResult
                {
                    Depth = depth,
                    Node = schema,
                    IsScalar = schema?.Info == SchemaKind.Primitive
                ,
                    IsResolved = false
                ,
                    IsDefined = false
                ,
                    IsAliased = false
                ,
                    IsObject = false
                };
            }

            
                var itemSchema = schema.ArrayInfo.Target;
                // The item link exists but points nowhere, so the element is unknown one level
                // deeper.
                if (itemSchema == null)
                {
                    return new AnalysisResult
                    {
                        Depth = depth + 1,
                        Node = null,
                        IsScalar = false
                    ,
                        IsResolved = false
                    ,
                        IsDefined = false
                    ,
                        IsAliased = false
                    ,
                        IsObject = false
                    };
                }

                
                    // Keep descending through arrays and composites that carry their own item
                    // schema; the result is always that of the innermost element.
                    if (itemSchema.Info == SchemaKind.Array || (itemSchema.Info == SchemaKind.Composite && itemSchema.ArrayInfo != null))
                    {
                        return Analyze(itemSchema, components, depth + 1);
                    }

                    bool isScalar = itemSchema.Info == SchemaKind.Primitive;

                    // The three lookups all key on FullReference; an empty or null one means none of
                    // them can match.
                    bool isResolved = !string.IsNullOrEmpty(itemSchema.FullReference) && 
                            components.SchemaReferences.ContainsKey(itemSchema.FullReference);
                    bool isDefined = !string.IsNullOrEmpty(itemSchema.FullReference) && 
                             components.EnumDefinitions.ContainsKey(itemSchema.FullReference);
                    bool isAliased = !string.IsNullOrEmpty(itemSchema.FullReference) && 
                             components.AliasDefinitions.ContainsKey(itemSchema.FullReference);
                    bool isObject = itemSchema.Info == SchemaKind.Object;

                    return new AnalysisResult
                    {
                        Depth = depth + 1,
                        Node = itemSchema,
                        IsScalar = isScalar,
                        IsResolved = isResolved,
                        IsDefined = isDefined,
                        IsAliased = isAliased,
                        IsObject = isObject
                    };
        }
    }
}
