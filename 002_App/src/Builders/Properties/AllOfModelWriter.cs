/*
 * Turns a schema that has allOf parts into one object model entry and registers it. CanHandle
 * accepts any schema with at least one allOf part. GenerateType collects the schema's own
 * properties first, then walks the parts in order: $ref parts become a list of base references,
 * and inline parts have their properties and required names merged in. The result is stored on a
 * Document with the object-level settings, wrapped in a PathEntry of kind Object, and registered
 * under the original schema name.
 */
using System.Collections.Generic;
using System.Linq;
using App.Documents;
using Codegen.Angular;
using Codegen.Core;
using Microsoft.OpenApi.Models;

namespace Builders.Properties
{
    /// <summary>
    /// allOf 组合模型的 OpenAPI 到 TypeScript 翻译器
    /// 
    /// 负责处理 OpenAPI 中带 allOf 的对象定义，将其转换为 TypeScript 接口。具体功能包括：
    /// 
    /// 1. 多态性模型处理：
    ///    - allOf: 接口继承和合并（extends）
    /// 
    /// 2. 属性特性：
    ///    - properties 属性映射为 TypeScript 接口成员
    ///    - required 数组控制字段的可选性
    /// 
    /// 翻译示例：
    /// OpenAPI: { allOf: [A, B] }
    /// TypeScript: interface C extends A, B {}
    /// </summary>
    internal class AllOfModelWriter : SchemaGeneratorBase
    {
        public override int Priority => 90; // allOf 对象模型的优先级

        public AllOfModelWriter(ISchemaRegistry registry, ISchemaTypeMapper typeMapper, IReferenceNamer referenceNamer) : base(registry, typeMapper, referenceNamer)
        {
        }

        /// <summary>
        /// A null AllOf gives a null count, which compares as false, so schemas without allOf are
        /// declined.
        /// </summary>
        public override bool CanHandle(string name, OpenApiSchema schema)
        {
            // 检查是否有allOf组合（对象模型的主要特征）
            return schema.AllOf?.Count > 0; // 有allOf说明可能是对象模型
        }

        public override void GenerateType(string name, OpenApiSchema schema)
        {
            string typeName = ResolveSchemaReference(name, schema);
            
            HashSet<string> expandableFields = GetExpandableFields(schema);
            
            // 先添加当前schema自己的属性
            Dictionary<string, Section> properties = BuildProperties(schema, typeName, expandableFields);
            
            List<string> extends = new List<string>();
            // Required names start from the schema's own list; the set drops names repeated across
            // parts.
            HashSet<string> required = new HashSet<string>(schema.Required ?? Enumerable.Empty<string>()); 
            
            if (schema.AllOf != null)
            {
                foreach (var part in schema.AllOf)
                {
                    // A part with a $ref is used only as a base, even if it also lists properties;
                    // a part with neither adds nothing.
                    if (part.Reference != null)
                    {
                        // Bases are stored as full reference strings such as
                        // "#/components/schemas/Base", built from the reference type and id when
                        // no v3 string is present.
                        string reference = part.Reference.ReferenceV3 ?? SchemaHelper.BuildComponentRef(part.Reference.Type, part.Reference.Id);
                        extends.Add(reference);
                    }
                    else if (part.Properties != null)
                    {
                        foreach (var property in BuildProperties(part, typeName, expandableFields))
                        {
                            // The first definition of a name is kept, whether the schema's own or
                            // an earlier part's, and a later duplicate can only mark it required.
                            // Example: own optional id plus a part with required id and name gives
                            // id, now required, and name.
                            if (!properties.ContainsKey(property.Key))
                            {
                                properties[property.Key] = property.Value;
                            }
                            else if (property.Value.IsRequired)
                            {
                                properties[property.Key].IsRequired = true;
                            }
                        }
                        // An inline part's required names are read only in this branch, so a part
                        // without properties contributes none.
                        if (part.Required != null)
                        {
                            foreach (var requiredName in part.Required)
                            {
                                required.Add(requiredName);
                            }
                        }
                    }
                }
            }
            var model = new Document();
            model.Sections = properties;
            model.Keys = required.ToList();
            model.AdditionalPropertiesAllowed = ResolveAdditionalPropertiesFlag(schema);
            model.AdditionalPropertiesType = GetAdditionalPropertiesTypeName(schema);
            model.MinProperties = schema.MinProperties;
            model.MaxProperties = schema.MaxProperties;
            model.DefaultValue = ConvertDefaultValue(schema.Default);
            model.IsNullable = schema.Nullable;
            model.Discriminator = BuildDiscriminator(schema);
            // The referenced bases become the model's Aliases, in allOf order.
            model.Aliases = extends;
            Document document = model;
            
            PathEntry entry = new PathEntry();
            entry.Name = typeName;
            entry.FullReference = name;
            entry.Info = SchemaKind.Object;
            entry.ObjectInfo = document;
            
            // Registered under the original name, while the entry's Name holds the resolved type
            // name.
            TypeRegistry.Register(name, entry, schema);
        }
    }
}
