using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using App.Documents;

namespace Abstractions
{
    /// <summary>
    /// Detects wrapper schemas that all reference one parent and add exactly one data field, e.g.
    /// Page&lt;T&gt;-like shapes.
    /// </summary>
    internal class ParameterGroupFinder
    {
        public System.Collections.Generic.List<ParameterGroupFinder.ParameterGroup> FindGroups(
            System.Collections.Generic.Dictionary<string, PathEntry> referencedSchemas)
        {
            // Analyze referenced schemas to determine response structures
            System.Collections.Generic.List<ParameterGroupFinder.ParameterGroup> responseStructures = new();

            // Group schemas by common parent/grandparent patterns
            Dictionary<string, List<PathEntry>> commonStructures = [];

            foreach (var kvp in referencedSchemas)
            {
                PathEntry schema = kvp.Value;

                // Only models with an example body can be compared; request bodies and schemas
                // under /paths/ are never treated as wrappers.
                if (schema.Info != SchemaKind.Model || schema.ObjectInfo == null)
                {
                    continue;
                }

                // Skip request body schemas
                if (schema.FullReference != null && schema.FullReference.Contains("/paths/") )
                {
                    continue;
                }

                // Skip if this is a request body type
                if (schema.Scope == HttpMethodKind.OpenApiRequestBody)
                {
                    continue;
                }

                // Check if this looks like a wrapper (has single reference property)
                if (schema.ObjectInfo.Aliases?.Count == 1)
                {
                    string referencedType = schema.ObjectInfo.Aliases[0];
                    if (!commonStructures.ContainsKey(referencedType))
                    {
                        commonStructures[referencedType] = [];
                    }

                    commonStructures[referencedType].Add(schema);
                }
            }

            // Analyze wrapper patterns
            foreach (var kvp in commonStructures)
            {
                string parentType = kvp.Key;
                List<PathEntry> wrappers = kvp.Value;
                // At least three wrappers must share a parent, and the parent must itself be a
                // known model; two wrappers never form a group.
                if (wrappers.Count >= 3 &&
                    referencedSchemas.TryGetValue(parentType, out PathEntry value))
                {
                    // Multiple schemas reference this parent - it's likely Page<T> or similar
                    ParameterGroupFinder.ParameterGroup structure = BuildGroup(value, wrappers);
                    if (structure != null)
                    {
                        responseStructures.Add(structure);
                    }
                }
            }

            return responseStructures;
        }

        private ParameterGroupFinder.ParameterGroup BuildGroup(PathEntry commonParent, List<PathEntry> wrappers)
        {
            // Check if the common parent has external reference properties - wrappers shouldn't
            if (commonParent.ObjectInfo?.Notes != null)
            {
                return null;
            }

            // Get all properties from commonParent (excluding reference properties since parent has none)
            System.Collections.Generic.HashSet<string> parentProperties = commonParent.ObjectInfo?.Properties != null
                ? new HashSet<string>(commonParent.ObjectInfo.Properties.Keys)
                : new HashSet<string>();

            // Get additional required fields from parent's schema-level required
            System.Collections.Generic.HashSet<string> additionalParentRequired = new();
            // Required names absent from the parent's properties are tracked so a wrapper property
            // of the same name still counts as wrapper-specific.
            if (commonParent.ObjectInfo?.Required != null)
            {
                foreach (string requiredField in commonParent.ObjectInfo.Required)
                {
                    // Check if this required field exists in parent's properties
                    if (!parentProperties.Contains(requiredField))
                    {
                        // It's a schema-level required field not in properties
                        additionalParentRequired.Add(requiredField);
                    }
                }
            }

            // Check each wrapper: wrapper_properties = commonParent_properties + wrapper_specific_properties
            Dictionary<PathEntry, System.Collections.Generic.HashSet<string>> structureInfo = new();

            foreach (PathEntry wrapper in wrappers)
            {
                // Wrappers with no properties are skipped here, so they never fail the
                // single-field check below.
                if (wrapper.ObjectInfo?.Properties != null)
                {
                    // Calculate wrapper-specific properties (total - parent - parent-level-required)
                    System.Collections.Generic.HashSet<string>
                        wrapperSpecificProperties = new();

                    foreach (string prop in wrapper.ObjectInfo.Properties.Keys)
                    {
                        // Property is wrapper-specific if:
                        // 1. It's not in parent at all, OR
                        // 2. It's in parent but also marked as additional required (different level)
                        if (!parentProperties.Contains(prop) || additionalParentRequired.Contains(prop))
                        {
                            wrapperSpecificProperties.Add(prop);
                        }
                    }

                    structureInfo[wrapper] = wrapperSpecificProperties;
                }
            }

            // Find the data field name (should be the same across all wrappers)
            string dataFieldName = null;
            bool allWrappersValid = true;

            // Check if all wrappers have exactly one unique property each (the data field)
            foreach (var kvp in structureInfo)
            {
                System.Collections.Generic.HashSet<string> uniqueProps = kvp.Value;
                if (uniqueProps.Count != 1)
                {
                    allWrappersValid = false;
                    break;
                }

                string fieldName = uniqueProps.First();
                if (dataFieldName == null)
                {
                    dataFieldName = fieldName;
                }
                else if (dataFieldName != fieldName)
                {
                    allWrappersValid = false;
                    break;
                }
            }

            // A null field name means no wrapper had properties, so no group is formed.
            if (!allWrappersValid || dataFieldName == null)
            {
                return null;
            }

            // Verify the data field type relationship
            bool isValidPattern = true;
            System.Collections.Generic.List<ParameterGroupFinder.GroupMember> wrapperDetails = [];

            foreach (PathEntry wrapper in wrappers)
            {
                // Wrappers lacking the field are left out of Members rather than failing the
                // group.
                if (wrapper.ObjectInfo?.Properties != null &&
                    wrapper.ObjectInfo.Properties.TryGetValue(dataFieldName, out Section dataField))
                {
                    // Check if it's a reference or array of references
                    bool isReference = dataField.IsArray;

                    if (!isReference)
                    {
                        isValidPattern = false;
                        break;
                    }

                    // Extract the referenced type name
                    string typeName = dataField.ItemType?.FullReference ?? dataField.ItemTypeName;

                    if (string.IsNullOrEmpty(typeName))
                    {
                        isValidPattern = false;
                        break;
                    }

                    wrapperDetails.Add(new ParameterGroupFinder.GroupMember
                                           {
                                               SchemaName = wrapper.Name, DataTypeName = typeName, Schema = wrapper
                                           });
                }
            }

            if (!isValidPattern)
            {
                return null;
            }

            // Determine the structure type name (use the common parent name)
            return new ParameterGroupFinder.ParameterGroup
            {
                TypeName = commonParent.Name,
                Members = wrapperDetails,
                PropertyName = dataFieldName,
                HasTypedDataField = true
            };
        }

        /// <summary>
        /// Returns the first group whose parent or any member matches by name; a name in two groups
        /// resolves to the earlier one.
        /// </summary>
        public ParameterGroupFinder.ParameterGroup FindGroup(PathEntry type, System.Collections.Generic.List<ParameterGroupFinder.ParameterGroup> responseStructures)
        {
            return responseStructures.FirstOrDefault(x =>
                                                         x.TypeName == type.Name ||
                                                         x.Members.Any(y => y.SchemaName == type.Name));
        }

        internal class ParameterGroup
        {
            public string TypeName { get; set; }

            public System.Collections.Generic.List<ParameterGroupFinder.GroupMember> Members { get; set; } = new ();

            public string PropertyName { get; set; }

            public bool HasTypedDataField { get; set; }
        }

        internal class GroupMember
        {
            public string SchemaName { get; set; }

            public string DataTypeName { get; set; }

            public PathEntry Schema { get; set; }
        }
    }
}
