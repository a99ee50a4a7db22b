/*
 * Builds TypeScript type expressions for possibly nested array schemas using "$itemN"
 * placeholders, and binds those placeholders to concrete element types on an ExpressionWriter. The
 * name methods and the Write methods recurse through the same array levels, so N is the depth at
 * which the non-array element was found. A name built from some starting depth therefore uses the
 * same placeholder that the matching Write call binds from that depth. Element types come from the
 * primitive mapping or from a schema reference registered in the shared ComponentsModel, and
 * otherwise fall back to object.
 */
using System;
using Abstractions;
using App.Documents;
using App.Reflection.Proxies;

namespace TypeScriptGeneration
{
    internal class SchemaTypeEmitter : IParameterBuilder
    {
        private readonly ComponentsModel _registrationData;

        public SchemaTypeEmitter(ComponentsModel registrationData)
        {
            _registrationData = registrationData ?? throw new ArgumentNullException(nameof(registrationData));
        }

        /// <summary>
        /// The outermost array level is left out: number[] from depth 0 gives "$item0", and
        /// number[][] gives "Array&lt;$item1&gt;". Non-array input or a missing item schema gives
        /// "$item" plus the current depth.
        /// </summary>
        public string ArrayTypeName(PathEntry schema, int depth)
        {
            if (schema?.ArrayInfo == null)
            {
                return "$item" + depth;
            }

            var itemSchema = schema.ArrayInfo.Target;
            if (itemSchema == null)
            {
                return "$item" + depth;
            }

            if (IsArray(itemSchema))
            {
                string inner = ArrayTypeName(itemSchema, depth + 1);
                return "Array<" + inner + ">";
            }

            return "$item" + depth;
        }

        /// <summary>
        /// Unlike ArrayTypeName, every level is wrapped, including the outermost: number[] gives
        /// "Array&lt;$item0&gt;", and number[][] gives "Array&lt;Array&lt;$item1&gt;&gt;".
        /// Non-array input gives "any", and a missing item schema gives "Array&lt;any&gt;" at that
        /// level.
        /// </summary>
        public string ArrayTypeNameOrAny(PathEntry schema, int depth)
        {
            if (schema?.ArrayInfo == null)
            {
                return "any";
            }

            var itemSchema = schema.ArrayInfo.Target;
            if (itemSchema == null)
            {
                return "Array<any>";
            }

            if (IsArray(itemSchema))
            {
                string inner = ArrayTypeNameOrAny(itemSchema, depth + 1);
                return "Array<" + inner + ">";
            }

            return string.Format("Array<$item{0}>", depth);
        }

        /// <summary>
        /// Binds at most one placeholder per call, for the innermost element; nothing is bound when
        /// the input is not an array.
        /// </summary>
        public void WriteItemType(ExpressionWriter writer, PathEntry schema, int depth)
        {
            if (schema?.ArrayInfo == null)
            {
                return;
            }

            var itemSchema = schema.ArrayInfo.Target;
            string placeholder = "$item" + depth;

            if (itemSchema == null)
            {
                writer.Bind(placeholder, typeof(object));
                return;
            }

            if (IsArray(itemSchema))
            {
                WriteItemType(writer, itemSchema, depth + 1);
                return;
            }

            // Primitive items whose name or format ResolvePrimitiveType cannot map are bound to
            // object.
            if (itemSchema.Info == SchemaKind.Primitive)
            {
                writer.Bind(placeholder, ResolvePrimitiveType(itemSchema) ?? typeof(object));
                return;
            }

            // A registered reference binds the stored metadata in place of a .NET type.
            if (!string.IsNullOrEmpty(itemSchema.FullReference) && _registrationData.SchemaReferences.ContainsKey(itemSchema.FullReference))
            {
                writer.Bind(placeholder, _registrationData.SchemaReferences[itemSchema.FullReference]);
                return;
            }

            writer.Bind(placeholder, typeof(object));
        }

        /// <summary>
        /// Behaves like WriteItemType, except that a missing item schema binds nothing, so that
        /// placeholder stays unbound.
        /// </summary>
        public void WriteFormattedItemType(ExpressionWriter writer, PathEntry schema, int depth)
        {
            if (schema?.ArrayInfo == null)
            {
                return;
            }

            var itemSchema = schema.ArrayInfo.Target;
            if (itemSchema == null)
            {
                return;
            }

            if (IsArray(itemSchema))
            {
                WriteFormattedItemType(writer, itemSchema, depth + 1);
                return;
            }

            string placeholder = string.Format("$item{0}", depth);

            if (itemSchema.Info == SchemaKind.Primitive)
            {
                writer.Bind(placeholder, ResolvePrimitiveType(itemSchema) ?? typeof(object));
                return;
            }

            if (!string.IsNullOrEmpty(itemSchema.FullReference) && _registrationData.SchemaReferences.ContainsKey(itemSchema.FullReference))
            {
                writer.Bind(placeholder, _registrationData.SchemaReferences[itemSchema.FullReference]);
                return;
            }

            writer.Bind(placeholder, typeof(object));
        }

        /// <summary>
        /// Uses the same nesting test as ArrayElementAnalyzer: kind Array, or Composite with
        /// ArrayInfo present.
        /// </summary>
        private static bool IsArray(PathEntry schema)
        {
            return schema.Info == SchemaKind.Array || (schema.Info == SchemaKind.Composite && schema.ArrayInfo != null);
        }

        /// <summary>
        /// The name is checked before the format: Name "integer" with Format "int64" gives long and
        /// any other format gives int, while Name "string" with Format "date-time" gives DateTime.
        /// Non-primitive schemas, or schemas without PrimitiveInfo, give null.
        /// </summary>
        private Type ResolvePrimitiveType(PathEntry schema)
        {
            if (schema.Info != SchemaKind.Primitive || schema.PrimitiveInfo == null)
            {
                return null;
            }

            switch (schema.Name?.ToLowerInvariant())
            {
                case "date":
                    return typeof(DateTime);
                case "string":
                    switch (schema.PrimitiveInfo.Format)
                    {
                        case "date":
                        case "date-time":
                            return typeof(DateTime);
                        default:
                            return typeof(string);
                    }
                case "number":
                    return schema.PrimitiveInfo.Format == "float" ? typeof(float) : typeof(double);
                case "integer":
                    return schema.PrimitiveInfo.Format == "int64" ? typeof(long) : typeof(int);
                case "boolean":
                    return typeof(bool);
                case "bigint":
                    return typeof(System.Numerics.BigInteger);
                default:
                    return null;
            }
        }
    }
}
