/*
 * Turns TypeNodes into TypeScript "export type" union declarations and writes the helper generic
 * types that a batch's modifiers call for. For an ordinary node each member descriptor becomes a
 * text fragment. References to schema metadata or CLR types become placeholders such as $ref0,
 * bound to their targets through the writer's expression callback. Circular nodes instead take
 * their union parts and placeholders from the injected formatter, and EmitHelperTypes writes
 * nothing when the batch has no modifiers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Abstractions;
using App.Documents;
using App.Reflection.Proxies;
using TypeDescriptor = Abstractions.TypeDescriptor;

namespace TypeScriptGeneration
{
    /// <summary>
    /// Writes TypeScript type aliases and the helper types they depend on.
    /// </summary>
    internal class TypeScriptEmitter : IResponseWriter
    {
        private readonly IDocumentFormatter _typeArgumentResolver;

        public TypeScriptEmitter(IDocumentFormatter typeArgumentResolver)
        {
            _typeArgumentResolver = typeArgumentResolver;
        }

        /// <summary>
        /// Returns true only when a declaration was written; a node whose members all format to
        /// null or empty text writes nothing and returns false.
        /// </summary>
        public bool EmitTypeAlias(DeclarationWriter writer, TypeNode node)
        {
            if (node.IsCircular)
            {
                return EmitCircularTypeAlias(writer, node);
            }

            var referenceTypes = new Dictionary<string, object>();
            var parts = new List<string>();
            // A set, so identical fragments such as two Named 'string' members appear once;
            // reference placeholders always get distinct keys, so they never collapse.
            var distinctParts = new HashSet<string>();

            foreach (var member in node.Members)
            {
                var text = FormatDescriptor(member, referenceTypes);
                if (!string.IsNullOrEmpty(text))
                {
                    distinctParts.Add(text);
                }
            }

            parts.AddRange(distinctParts);

            if (parts.Any())
            {
                // E.g. node 'Pet' with parts $ref0 and Array<string> yields "export type Pet = "
                // followed by the two parts joined with " | " and a semicolon.
                var declaration = "export type " + node.Name + " = " + string.Join(" | ", parts) + ";";

                if (referenceTypes.Any())
                {
                    // With placeholders, AddDefinition gets a callback that binds each one;
                    // without them the text goes in as is through AddTypeList.
                    writer.AddDefinition(declaration, expression => WriteReferenceTypes(expression, referenceTypes));
                }
                else
                {
                    writer.AddTypeList(declaration);
                }

                return true;
            }

            return false;
        }

        public void EmitHelperTypes(DeclarationSet declarations, ExtractionBatch batch)
        {
            if (!batch.Modifiers.Any())
            {
                return;
            }

            declarations.Configure(writer => WriteHelperTypes(writer, batch));
        }

        /// <summary>
        /// Placeholder keys use the dictionary's count at insertion, so each is unique: a first
        /// reference gets $ref0, the next $ref1, and an element-less array after them $unknown2,
        /// bound to object.
        /// </summary>
        private string FormatDescriptor(TypeDescriptor descriptor, Dictionary<string, object> referenceTypes)
        {
            switch (descriptor.Kind)
            {
                case ContentKind.Reference:
                {
                    var key = string.Format("$ref{0}", referenceTypes.Count);
                    referenceTypes[key] = descriptor.Descriptor;
                    return key;
                }
                case ContentKind.ClrType:
                {
                    var key = string.Format("$ref{0}", referenceTypes.Count);
                    referenceTypes[key] = descriptor.ClrType;
                    return key;
                }
                // Array and record descriptors recurse, so nested references share the same
                // dictionary and numbering.
                case ContentKind.Array:
                {
                    if (descriptor.ElementType != null)
                    {
                        var elementText = FormatDescriptor(descriptor.ElementType, referenceTypes);
                        return "Array<" + elementText + ">";
                    }

                    var unknownKey = string.Format("$unknown{0}", referenceTypes.Count);
                    referenceTypes[unknownKey] = typeof(object);
                    return "Array<" + unknownKey + ">";
                }
                case ContentKind.Record:
                {
                    if (descriptor.ValueType != null)
                    {
                        var valueText = FormatDescriptor(descriptor.ValueType, referenceTypes);
                        return "Record<string, " + valueText + ">";
                    }

                    return "Record<string, unknown>";
                }
                // The name is returned unchanged; at top level a null or empty name is then
                // dropped by EmitTypeAlias.
                case ContentKind.Named:
                    return descriptor.Name;
                default:
                    return "unknown";
            }
        }

        /// <summary>
        /// Writes the circular-reference comment before checking parts, so the comment appears even
        /// when no declaration follows and false is returned. Node members are not used here; the
        /// formatter fills both the parts and the placeholder map from the source schema.
        /// </summary>
        private bool EmitCircularTypeAlias(DeclarationWriter writer, TypeNode node)
        {
            writer.AddTypeList("// Circular reference detected in " + node.Name);

            var parts = new List<string>();
            var placeholders = new Dictionary<string, object>();
            _typeArgumentResolver.AppendTypeArguments(node.Source, parts, placeholders);

            if (parts.Any())
            {
                var union = string.Join(" | ", parts);
                var declaration = "export type " + node.Name + " = " + union + ";";

                if (placeholders.Any())
                {
                    writer.AddDefinition(declaration, expression => WriteReferenceTypes(expression, placeholders));
                }
                else
                {
                    writer.AddTypeList(declaration);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Entries whose value is neither an IMetadataBag nor a Type, null included, are left
        /// unbound.
        /// </summary>
        private static void WriteReferenceTypes(ExpressionWriter expression, Dictionary<string, object> referenceTypes)
        {
            foreach (var entry in referenceTypes)
            {
                if (entry.Value is IMetadataBag metadata)
                {
                    expression.Bind(entry.Key, metadata);
                }
                else if (entry.Value is Type type)
                {
                    expression.Bind(entry.Key, type);
                }
            }
        }

        /// <summary>
        /// Each helper is written only when its modifier is in the set, and every $objectType
        /// placeholder is bound to object.
        /// </summary>
        private static void WriteHelperTypes(DeclarationWriter writer, ExtractionBatch batch)
        {
            if (batch.Modifiers.Contains(ParamKind.Intersection))
            {
                writer.AddDefinition(
                    "// Helper type for merging intersection types\ntype IntersectionMerge<T> = T extends $objectType\n  ? { [K in keyof T]: T[K] }\n  : T;",
                    expression => expression.Bind("$objectType", typeof(object)));
            }

            if (batch.Modifiers.Contains(ParamKind.DeepPartial))
            {
                writer.AddDefinition(
                    "// Helper type for deep partial types\ntype DeepPartial<T> = T extends $objectType\n  ? { [K in keyof T]?: DeepPartial<T[K]> }\n  : T;",
                    expression => expression.Bind("$objectType", typeof(object)));
            }

            // This helper has no placeholders, so it goes in as plain text.
            if (batch.Modifiers.Contains(ParamKind.RecursiveUnion))
            {
                writer.AddTypeList("// Helper for recursive union types\ntype RecursiveUnion<T> = T | { nested?: RecursiveUnion<T> };");
            }

            // Without is written together with XOR because the XOR definition refers to it.
            if (batch.Modifiers.Contains(ParamKind.Xor) || batch.Modifiers.Contains(ParamKind.OneOf))
            {
                writer.AddTypeList("// XOR type helper for exclusive unions");
                writer.AddDefinition(
                    "type XOR<T, U> = (T | U) extends $objectType\n  ? (Without<T, U> & U) | (Without<U, T> & T)\n  : T | U;",
                    expression => expression.Bind("$objectType", typeof(object)));
                writer.AddTypeList("type Without<T, U> = { [P in Exclude<keyof T, keyof U>]?: never };");
            }

            // OneOf is built on XOR, so the XOR helpers above are also written for it.
            if (batch.Modifiers.Contains(ParamKind.OneOf))
            {
                writer.AddTypeList("// OneOf helper for union types");
                writer.AddDefinition(
                    "type OneOf<T extends ReadonlyArray<$anyType>> = T extends ReadonlyArray<infer U>\n  ? U extends $anyType\n    ? U extends $objectType\n      ? XOR<U, OneOf<Exclude<T, U>>>\n      : U\n    : never\n  : never;",
                    expression =>
                    {
                        expression.Bind("$anyType", typeof(object));
                        expression.Bind("$objectType", typeof(object));
                    });
            }
        }
    }
}
