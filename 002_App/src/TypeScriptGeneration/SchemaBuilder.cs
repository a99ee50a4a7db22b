/*
 * Turns a list of schemas into an ExtractionBatch of TypeNodes, one per distinct union name. Union
 * schemas that are not response bodies are grouped by the name the sanitizer resolves for them. A
 * group of several is merged into its first schema, and each group gets a case-insensitively
 * unique name that is also written back onto that schema. A first pass names and flags every node;
 * a second builds each node's members and records in the batch's Modifiers set which helper types
 * the nodes need.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Abstractions;
using App.Documents;

namespace TypeScriptGeneration
{
    /// <summary>
    /// Groups union schemas into named type nodes and collects the helper types they need.
    /// </summary>
    internal class SchemaBuilder : IInterfaceBuilder
    {
        private readonly ComponentsModel _components;
        private readonly INameFormatter _nameFormatter;
        private readonly IAngularTypeMapper _typeMapper;
        private readonly IRequiredChecker _circularChecker;
        private readonly INameSanitizer _nameSanitizer;
        private readonly HashSet<string> _circularNames = new HashSet<string>();

        public SchemaBuilder(
            ComponentsModel components,
            INameFormatter nameFormatter,
            IAngularTypeMapper typeMapper,
            IRequiredChecker circularChecker,
            INameSanitizer nameSanitizer)
        {
            _components = components;
            _nameFormatter = nameFormatter;
            _typeMapper = typeMapper;
            _circularChecker = circularChecker;
            _nameSanitizer = nameSanitizer;
        }

        /// <summary>
        /// Both loops walk the same node list, so batch entries keep the order of the name groups,
        /// which follows each name's first appearance in the input.
        /// </summary>
        public ExtractionBatch BuildSchema(List<PathEntry> schemas)
        {
            var batch = new ExtractionBatch();

            // Schemas whose resolved name is null or empty are dropped; grouping uses the default
            // case-sensitive string comparison, so 'Pet' and 'pet' form separate groups.
            var groups = schemas
                .Where(schema => schema.Info == SchemaKind.Union)
                .Where(schema => !Abstractions.SchemaTypeMapper.IsResponseBodySchema(schema))
                .ToList()
                .Select(schema => new KeyedValue<PathEntry, string>(schema, _nameSanitizer.ResolveUnionName(schema)))
                .Where(entry => !string.IsNullOrEmpty(entry.Value))
                .GroupBy(entry => entry.Value)
                .Select(group => group.Select(entry => entry.Key).ToList())
                .ToList();

            // Case-insensitive, so once 'Pet' is taken, a later group named 'pet' is renamed
            // 'pet2' by GetUniqueName.
            var usedNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var nodes = new List<TypeNode>();

            foreach (var group in groups)
            {
                // Either way the node's source is one of the input schemas itself, so
                // MergeSchemas' changes to it are visible to every holder of that PathEntry.
                var source = group.Count > 1 ? MergeSchemas(group) : group.First();
                var unionName = _nameSanitizer.ResolveUnionName(source);
                var name = GetUniqueName(unionName, usedNames);
                // The schema itself is renamed, so later readers of this PathEntry see the unique
                // name rather than the resolved one.
                source.Name = name;

                var node = new TypeNode
                {
                    Source = source,
                    Name = name,
                    Members = new List<TypeDescriptor>()
                };
                // Circular nodes are recorded by full reference before any members are built, so
                // every node's flag is known by the second loop.
                node.IsCircular = _circularChecker.IsCircular(source);

                if (node.IsCircular)
                {
                    _circularNames.Add(source.FullReference);
                }

                nodes.Add(node);
            }

            // AddModifiers must run after AddMembers, because the Intersection modifier depends on
            // the optional flags AddMembers sets on the descriptors.
            foreach (var node in nodes)
            {
                AddMembers(node);
                batch.Entries.Add(node);
                AddModifiers(batch.Modifiers, node);
            }

            return batch;
        }

        /// <summary>
        /// Fills the list created in BuildSchema; null rules and rules or rows the mapper returns
        /// no descriptor for are skipped, so a node can end with no members.
        /// </summary>
        private void AddMembers(TypeNode node)
        {
            var source = node.Source;

            // MemberTypes take precedence; rows are used only when there are no member types, never
            // both.
            if (source.UnionInfo?.MemberTypes?.Any() ?? false)
            {
                foreach (var rule in source.UnionInfo.MemberTypes)
                {
                    if (rule == null)
                    {
                        continue;
                    }

                    var descriptor = _typeMapper.BuildDescriptor(rule);
                    if (descriptor == null)
                    {
                        continue;
                    }

                    // A rule whose full reference starts with "intersection:" marks its member
                    // optional, which later adds the intersection helper type.
                    if (!string.IsNullOrEmpty(rule.FullReference) && rule.FullReference.StartsWith("intersection:"))
                    {
                        descriptor.IsOptional = true;
                    }

                    node.Members.Add(descriptor);
                }
            }
            else if (source.UnionInfo?.Rows?.Any() ?? false)
            {
                foreach (var row in source.UnionInfo.Rows)
                {
                    var descriptor = _typeMapper.BuildDescriptor(row);
                    if (descriptor != null)
                    {
                        node.Members.Add(descriptor);
                    }
                }
            }
        }

        /// <summary>
        /// Combines the union entries of every schema in the group into the first schema's
        /// UnionInfo, creating one if missing, and returns that first schema.
        /// </summary>
        private PathEntry MergeSchemas(List<PathEntry> schemas)
        {
            var first = schemas.First();
            if (schemas.Count == 1)
            {
                return first;
            }

            var rows = new List<NamedTypeInfo>();
            var rules = new List<PathEntry>();

            // Schemas without UnionInfo, or with null lists, contribute nothing.
            foreach (var schema in schemas)
            {
                if (schema.UnionInfo != null)
                {
                    if (schema.UnionInfo.Rows != null)
                    {
                        rows.AddRange(schema.UnionInfo.Rows);
                    }

                    if (schema.UnionInfo.MemberTypes != null)
                    {
                        rules.AddRange(schema.UnionInfo.MemberTypes);
                    }
                }
            }

            if (first.UnionInfo == null)
            {
                first.UnionInfo = new TableLayout();
            }

            // First occurrence in group order wins, e.g. schemas listing A,B and B,C leave A,B,C
            // on the first schema.
            if (rules.Any())
            {
                // Duplicates collapse by full reference, then name; an entry with neither gets a
                // fresh GUID key, so it is never merged away.
                first.UnionInfo.MemberTypes = rules
                    .GroupBy(rule => rule?.FullReference ?? rule?.Name ?? Guid.NewGuid().ToString())
                    .Select(group => group.First())
                    .ToList();
            }
            else if (rows.Any())
            {
                // Rows are merged only when no schema had member types; otherwise the first schema
                // keeps its own rows, which AddMembers ignores because member types are then
                // present. Rows collapse by name, then description.
                first.UnionInfo.Rows = rows
                    .GroupBy(row => row?.Name ?? row?.Description ?? Guid.NewGuid().ToString())
                    .Select(group => group.First())
                    .ToList();
            }

            return first;
        }

        /// <summary>
        /// Adds the chosen name to usedNames as a side effect; on a clash it tries name2, name3 and
        /// so on, e.g. with 'Pet' and 'Pet2' taken the result is 'Pet3'.
        /// </summary>
        private string GetUniqueName(string name, HashSet<string> usedNames)
        {
            if (usedNames.Add(name))
            {
                return name;
            }

            var suffix = 2;
            string candidate;
            do
            {
                candidate = string.Format("{0}{1}", name, suffix);
                suffix++;
            }
            while (!usedNames.Add(candidate));

            return candidate;
        }

        /// <summary>
        /// Modifiers is one set shared by all nodes in the batch, so each helper kind is recorded
        /// once however many nodes need it.
        /// </summary>
        private void AddModifiers(HashSet<ParamKind> modifiers, TypeNode node)
        {
            if (node.Members.Any(member => member.IsOptional))
            {
                modifiers.Add(ParamKind.Intersection);
            }

            if (node.IsCircular)
            {
                modifiers.Add(ParamKind.RecursiveUnion);
            }
        }
    }
}
