/*
 * Generates declaration text and supporting output for a type-to-script code generator. Import
 * lines come from scanning element content for names that each mapped file exports, and type and
 * property names are rewritten through configured regex rules. Types whose aliased names collide
 * are registered as groups, scan options are folded into per-type metadata, and enum bodies and
 * declaration headers with their extends and implements clauses are written. Same-named types get
 * assembly prefixes and index suffixes from one shared list of name parts. Thin wrappers cover
 * file I/O and watching a single file for changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.IO;
using System.Threading;
using System.Text.RegularExpressions;
using App.Contracts;
using App.Reflection.Proxies;
using App.OpenApi;

namespace App.Sync
{
    /// <summary>
    /// Decides which names each mapping's files export and which of those are used by the elements
    /// being written, and emits one import statement per mapping.
    /// </summary>
    internal class ImportStatementWriter : ISignatureFormatter
    {
        /// <summary>
        /// Finds "export", an optional "async", a declaration keyword and an identifier, and skips
        /// any generic parameter list; group 2 is the identifier, so "export async function
        /// loadUser&lt;T&gt;(" yields "loadUser".
        /// </summary>
        private static readonly System.Text.RegularExpressions.Regex exportPattern = new System.Text.RegularExpressions.Regex("[\\n\\r\\s]*export[\\n\\r\\s]+(?:async[\\n\\r\\s]+)?(function|const|class|interface|type)[\\n\\r\\s]+([a-zA-Z0-9_$]+)(?:<[^>]*>)?");
        private readonly ITypeNameFormatter pathFormatter;

        public ImportStatementWriter(ITypeNameFormatter pathFormatter)
        {
            this.pathFormatter = pathFormatter;
        }

        /// <summary>
        /// Names are added in the order they are first found, with no duplicates. Mappings that end
        /// with no names produce no line, so empty mappings or unused exports yield an empty
        /// string.
        /// </summary>
        public string BuildImports(string path, System.Collections.Generic.List<ElementMetadata> elements, System.Collections.Generic.List<TypeMapping> mappings)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            foreach (TypeMapping mapping in mappings)
            {
                // Flattens the export names of every member's content into one list; a name
                // exported twice appears twice, but the Contains checks below keep the output list
                // unique.
                System.Collections.Generic.List<string> exportedNames = System.Linq.Enumerable.ToList<string>(System.Linq.Enumerable.SelectMany<string, string>(System.Linq.Enumerable.ToList<string>(System.Linq.Enumerable.Select<ElementMetadata, string>(mapping.Members, member => member.Content)), new System.Func<string, System.Collections.Generic.IEnumerable<string>>(ExtractExportNames)));
                // The pattern is a format string whose {0} receives the escaped export name.
                string wordPattern = WordBoundaryPattern.Pattern();
                System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
                string importPath;
                foreach (string exportName in exportedNames)
                {
                    string escapedName = System.Text.RegularExpressions.Regex.Escape(exportName);
                    // Matches the name followed by a continuation or punctuation such as '[', ';',
                    // '(', ')', ':' or '>'; the two lookbehinds skip hits right after "type X ="
                    // or "type X = Y |".
                    string usagePattern = string.Format("(?<!type\\s+\\w+\\s*=\\s*)(?<!type\\s+\\w+\\s*=\\s*\\w+\\s*\\|\\s*)\\b{0}([\\\\w.]+|\\[|;|\\(|\\)|:|>)", escapedName);
                    string boundaryPattern = string.Format(wordPattern, escapedName);
                    System.Text.RegularExpressions.Regex usageRegex = new System.Text.RegularExpressions.Regex(usagePattern);
                    System.Text.RegularExpressions.Regex wordRegex = new System.Text.RegularExpressions.Regex(boundaryPattern);
                    foreach (ElementMetadata element in elements)
                    {
                        // Block comments are removed first and then line comments, so a name that
                        // appears only in a comment does not cause an import.
                        string content = System.Text.RegularExpressions.Regex.Replace(System.Text.RegularExpressions.Regex.Replace(element.Content, "/\\*.*?\\*/", "", System.Text.RegularExpressions.RegexOptions.Singleline), "//.*$", "", System.Text.RegularExpressions.RegexOptions.Multiline);
                        int usageCount = usageRegex.Matches(content).Count;
                        int wordCount = wordRegex.Matches(content).Count;
                        // Either regex matching at least once is enough to import the name.
                        if (usageCount > 0 || wordCount > 0)
                        {
                            if (!names.Contains(exportName))
                            {
                                names.Add(exportName);
                            }
                        }
                        // Script type lists can also need a name through a template, even when the
                        // name never appears as code in the content.
                        ScriptTypeList scriptList = element as ScriptTypeList;
                        if (scriptList != null)
                        {
                            foreach (IReplacement replacement in scriptList.Items)
                            {
                                TemplateConfig template = replacement as TemplateConfig;
                                // Unlike the regex check, the placeholder test runs on the raw
                                // content, comments included.
                                if (template != null && exportName == template.Template && element.Content.Contains(template.Placeholder) && !names.Contains(exportName))
                                {
                                    System.Collections.Generic.List<IResolverSource> customFiles = template.CustomFiles;
                                    bool hasCustomFiles;
                                    if (customFiles == null)
                                    {
                                        hasCustomFiles = false;
                                    }
                                    else
                                    {
                                        hasCustomFiles = System.Linq.Enumerable.Any<IResolverSource>(customFiles);
                                    }
                                    // Templates that list custom files import the name only when
                                    // one of those files is a ContextArgument bound to this exact
                                    // mapping instance; templates without files import it
                                    // unconditionally.
                                    if (hasCustomFiles)
                                    {
                                        foreach (IResolverSource source in template.CustomFiles)
                                        {
                                            ContextArgument argument = source as ContextArgument;
                                            if (object.ReferenceEquals(argument?.GetBinding(), mapping))
                                            {
                                                names.Add(exportName);
                                                // Leaves the file loop after the first binding
                                                // match; later templates are skipped by the Contains
                                                // check.
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        names.Add(exportName);
                                    }
                                }
                            }
                            // Nested service definitions are searched as well, with the stricter
                            // rules of CollectFromService.
                            foreach (IServiceSource service in scriptList.Definitions)
                            {
                                this.CollectFromService(service, exportName, mapping, names);
                            }
                        }
                    }
                }
                // The relative path is computed for every mapping, even one whose import line is
                // then skipped.
                importPath = pathFormatter.BuildRelativePath(path, mapping.Name, mapping.Label);
                if (System.Linq.Enumerable.Any<string>(names))
                {
                    // For example, names Foo and Bar with path "./models/user" produce "import {
                    // Foo, Bar } from './models/user';".
                    builder.AppendLine("import { " + string.Join(", ", names) + " } from '" + importPath + "';");
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Walks a service's builder depth-first looking for a template named exportName. Here a
        /// template only counts when it has custom files and one of them is a ContextArgument bound
        /// to this mapping, and no placeholder check is made. It returns as soon as the name is
        /// added, so children are not searched after a hit.
        /// </summary>
        private void CollectFromService(IServiceSource service, string exportName, TypeMapping mapping, System.Collections.Generic.List<string> names)
        {
            // A null service or a service without a builder ends this branch of the walk.
            if ((service == null ? null : service.Builder) == null)
            {
                return;
            }
            ScriptTypeList scriptList = service.Builder;
            foreach (IReplacement replacement in scriptList.Items)
            {
                TemplateConfig template = replacement as TemplateConfig;
                if (template != null && exportName == template.Template && !names.Contains(exportName))
                {
                    System.Collections.Generic.List<IResolverSource> customFiles = template.CustomFiles;
                    bool hasCustomFiles;
                    if (customFiles == null)
                    {
                        hasCustomFiles = false;
                    }
                    else
                    {
                        hasCustomFiles = System.Linq.Enumerable.Any<IResolverSource>(customFiles);
                    }
                    if (hasCustomFiles)
                    {
                        foreach (IResolverSource source in template.CustomFiles)
                        {
                            ContextArgument argument = source as ContextArgument;
                            if (object.ReferenceEquals(argument?.GetBinding(), mapping))
                            {
                                names.Add(exportName);
                                return;
                            }
                        }
                    }
                }
            }
            // Recurses into each nested definition with the same name list, so a hit anywhere
            // deeper also adds the name.
            foreach (IServiceSource child in scriptList.Definitions)
            {
                this.CollectFromService(child, exportName, mapping, names);
            }
        }

        /// <summary>
        /// Returns the identifier of every export match in source order, keeping duplicates.
        /// </summary>
        private static System.Collections.Generic.List<string> ExtractExportNames(string text)
        {
            return System.Linq.Enumerable.ToList<string>(System.Linq.Enumerable.Select<System.Text.RegularExpressions.Match, string>(System.Linq.Enumerable.Cast<System.Text.RegularExpressions.Match>(exportPattern.Matches(text)), match => match.Groups[2].Value));
        }
    }

    /// <summary>
    /// Turns CLR type and property names into output names through fixed clean-ups and configured
    /// regex rewrites.
    /// </summary>
    internal class TypeNameFormatter : IPropertyNamer
    {
        private readonly IEngineOptions options;

        public TypeNameFormatter(IEngineOptions options)
        {
            this.options = options;
        }

        public string FormatName(System.Type type)
        {
            return ApplyNaming(type, type.Name);
        }

        /// <summary>
        /// Rules are selected by the property's type, but the text rewritten is the property's own
        /// name.
        /// </summary>
        public string FormatPropertyName(System.Reflection.PropertyInfo property)
        {
            return ApplyNaming(property.PropertyType, property.Name);
        }

        /// <summary>
        /// Strips a leading "I" from interface names whose second letter is uppercase, so
        /// "IRepository" becomes "Repository" while "Id" stays. It then cuts the generic arity, so
        /// "List`1" becomes "List", and applies the Imports rewrites followed by the matching rule
        /// rewrites.
        /// </summary>
        private string ApplyNaming(System.Type type, string name)
        {
            if (type.IsInterface && name.StartsWith("I", System.StringComparison.InvariantCulture) && char.IsUpper(name[1]))
            {
                name = name.Substring(1);
            }
            int tickIndex = name.IndexOf('`');
            name = tickIndex > -1 ? name.Substring(0, tickIndex) : name;
            if (System.Linq.Enumerable.Any<PathEntry>(options.Imports))
            {
                // Each entry's Name is a regex pattern and its Path the replacement, applied in
                // sequence so each sees the previous result.
                name = System.Linq.Enumerable.Aggregate<PathEntry, string>(options.Imports, name, (current, entry) => System.Text.RegularExpressions.Regex.Replace(current, entry.Name, entry.Path));
            }
            if (System.Linq.Enumerable.Any<TypeRule>(options.Rules))
            {
                // Only rules with no predicate, or whose predicate accepts the type, contribute
                // mappings, and these run after every Imports rewrite, in rule order.
                name = System.Linq.Enumerable.Aggregate<PathEntry, string>(System.Linq.Enumerable.SelectMany<TypeRule, PathEntry>(System.Linq.Enumerable.Where<TypeRule>(options.Rules, rule => rule.Predicate == null || rule.Predicate.Invoke(type)), rule => rule.TypeMappings), name, (current, entry) => System.Text.RegularExpressions.Regex.Replace(current, entry.Name, entry.Path));
            }
            return name;
        }
    }

    /// <summary>
    /// Detects collected types that would share an output name and hands each such set to the namer
    /// as a group.
    /// </summary>
    internal class TypeGroupEmitter : ITypeFilter
    {
        private readonly ITypeSelection typeSelection;
        private readonly ITypeNamer typeNamer;

        public TypeGroupEmitter(ITypeSelection typeSelection, ITypeNamer typeNamer)
        {
            this.typeSelection = typeSelection;
            this.typeNamer = typeNamer;
        }

        /// <summary>
        /// Collected types are deduplicated and mapped to their aliased names, and names occurring
        /// more than once are collisions. For each, the types with that name are gathered,
        /// excluding rootType when given, and registered as a group. The selection is cleared and
        /// true returned; with no collisions nothing changes and false is returned. For example,
        /// A.User and B.User both aliased "User" form one group.
        /// </summary>
        public bool EmitDuplicateGroups(System.Type rootType)
        {
            System.Collections.Generic.List<string> duplicateNames = System.Linq.Enumerable.ToList<string>(System.Linq.Enumerable.Select<System.Linq.IGrouping<string, string>, string>(System.Linq.Enumerable.Where<System.Linq.IGrouping<string, string>>(System.Linq.Enumerable.GroupBy<string, string>(System.Linq.Enumerable.Select<System.Type, string>(System.Linq.Enumerable.ToList<System.Type>(System.Linq.Enumerable.Distinct<System.Type>(typeSelection.GetCollectedTypes(), new TypeEqualityComparer())), new System.Func<System.Type, string>(typeNamer.GetAliasedTypeName)), name => name), group => System.Linq.Enumerable.Count<string>(group) > 1), group => group.Key));
            if (System.Linq.Enumerable.Any<string>(duplicateNames))
            {
                foreach (string groupName in duplicateNames)
                {
                    // Reads the collected types again for every group name, so the selection must
                    // still be intact here.
                    System.Collections.Generic.List<System.Type> groupTypes = System.Linq.Enumerable.ToList<System.Type>(System.Linq.Enumerable.Where<System.Type>(System.Linq.Enumerable.ToList<System.Type>(System.Linq.Enumerable.Distinct<System.Type>(typeSelection.GetCollectedTypes(), new TypeEqualityComparer())), candidate => (rootType == null || !App.Reflection.Proxies.TypeExtensions.IsEquivalentTo(candidate, rootType)) && typeNamer.GetAliasedTypeName(candidate) == groupName));
                    typeNamer.RegisterTypeGroup(groupTypes);
                }
                // Clearing comes only after every group is registered because each iteration above
                // rereads the selection.
                typeSelection.Clear();
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Folds scan options into a type's metadata, recording which options were already applied.
    /// </summary>
    internal class ConfigurationApplier : ITypeVisitor
    {
        /// <summary>
        /// Type and metadata are required, while a null option list is a no-op. Each ScanOptions
        /// instance is applied at most once per metadata object, so repeated calls do not add list
        /// entries twice. Options are applied in list order, so later ones overwrite the scalar
        /// fields.
        /// </summary>
        public void ApplyConfigurations(System.Type type, TypeMetadata typeConfiguration, System.Collections.Generic.List<ScanOptions> scanOptions)
        {
            if (type == null)
            {
                throw new System.ArgumentNullException("type");
            }
            if (typeConfiguration == null)
            {
                throw new System.ArgumentNullException("typeConfiguration");
            }
            if (scanOptions == null)
            {
                return;
            }
            foreach (ScanOptions options in scanOptions)
            {
                if (!typeConfiguration.AppliedOptions.Contains(options))
                {
                    ApplyConfiguration(type, typeConfiguration, options);
                    typeConfiguration.AppliedOptions.Add(options);
                }
            }
        }

        private void ApplyConfiguration(System.Type type, TypeMetadata typeConfiguration, ScanOptions options)
        {
            // Each option member returns a function or null. A missing function sets a scalar
            // field to null, overwriting any earlier value, and adds nothing to a collection
            // field.
            typeConfiguration.Namespace = options.NamespaceSelector()?.Invoke(type);
            typeConfiguration.NamespaceFilters.AddRange(options.NamespaceFilters()?.Invoke(type) ?? System.Linq.Enumerable.Empty<string>());
            typeConfiguration.ExcludedNamespaces.AddRange(options.ExcludedNamespaces()?.Invoke(type) ?? System.Linq.Enumerable.Empty<string>());
            typeConfiguration.Name = options.NameSelector()?.Invoke(type);
            typeConfiguration.ClassName = options.ClassNameSelector()?.Invoke(type);
            typeConfiguration.OutputPath = options.OutputPath()?.Invoke(type);
            typeConfiguration.Mappings.AddRange(options.Mappings()?.Invoke(type) ?? System.Linq.Enumerable.Empty<ElementMetadata>());
            typeConfiguration.OutputKind = options.OutputKind()?.Invoke(type);
        }
    }

    /// <summary>
    /// Writes the member lines of an enum body, one line per member, using metadata values when
    /// present and reflection otherwise.
    /// </summary>
    internal class MemberWriter : ITypeDisplayNamer
    {
        private readonly IEngineOptions options;
        private readonly ITypeNameProvider nameProvider;
        private readonly ITypeInfoProvider typeInfo;

        public MemberWriter(IEngineOptions options, ITypeNameProvider nameProvider, ITypeInfoProvider typeInfo)
        {
            this.options = options;
            this.nameProvider = nameProvider;
            this.typeInfo = typeInfo;
        }

        /// <summary>
        /// Every line but the last ends with a comma. Three members give "A = 1,", "B = 2," and "C
        /// = 3".
        /// </summary>
        public string WriteMembers(System.Type type)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            TypeMetadata metadata = typeInfo.ResolveDefinition(type);
            string indentation = nameProvider.GetIndentation(type);
            // String output is used when the options filter accepts the type or the metadata asks
            // for string values.
            bool useStrings = (options.IncludeFilter?.Invoke(type) ?? false) || (metadata?.UseStringValues ?? false);
            if (metadata?.HasCustomValues == true)
            {
                int index = 1;
                System.Collections.Generic.Dictionary<string, System.Nullable<int>> values = metadata.EnumValues;
                foreach (System.Collections.Generic.KeyValuePair<string, System.Nullable<int>> entry in values)
                {
                    string separator = index == values.Count ? string.Empty : ",";
                    string value, stringValue, memberName, assignment;
                    System.Nullable<int> number;
                    // A string value already in double or single quotes is used as-is; otherwise
                    // it is wrapped in double quotes, so active becomes "active".
                    if (useStrings && metadata.EnumStringValues.TryGetValue(entry.Key, out stringValue))
                    {
                        if (!string.IsNullOrEmpty(stringValue) && stringValue.Length >= 2 && (stringValue.StartsWith("\"") && stringValue.EndsWith("\"") || stringValue.StartsWith("'") && stringValue.EndsWith("'")))
                        {
                            value = stringValue;
                        }
                        else
                        {
                            value = "\"" + stringValue + "\"";
                        }
                    }
                    else
                    {
                        string plainValue;
                        // Without string mode the stored number is used. In string mode with no
                        // string entry, the member's own name in single quotes is used instead.
                        if (!useStrings)
                        {
                            number = entry.Value;
                            plainValue = number.HasValue ? number.GetValueOrDefault().ToString() : null;
                        }
                        else
                        {
                            plainValue = "'" + entry.Key + "'";
                        }
                        value = plainValue;
                    }
                    memberName = FormatMemberName(entry.Key);
                    number = entry.Value;
                    // The assignment is written only when the entry has a number, even in string
                    // mode. A key "None" with a null value becomes a bare "None,".
                    assignment = number.HasValue ? " = " + value + separator : separator;
                    builder.AppendLine(indentation + memberName + assignment);
                    index++;
                }
            }
            else
            {
                // The reflection path always writes an explicit value. Convert.ToInt32 throws
                // OverflowException for underlying values outside the Int32 range.
                System.Array enumValues = System.Enum.GetValues(type);
                int index = 1;
                foreach (object enumValue in enumValues)
                {
                    string separator = index == enumValues.Length ? string.Empty : ",";
                    string name = System.Enum.GetName(type, enumValue);
                    string memberName = FormatMemberName(name);
                    string value = useStrings ? "'" + name + "'" : System.Convert.ToInt32(enumValue).ToString();
                    builder.AppendLine(indentation + memberName + " = " + value + separator);
                    index++;
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// A leading digit gets an underscore and any other non-identifier character causes single
        /// quotes. The digit check runs first, so "2xx" becomes "_2xx", "my-value" becomes
        /// "'my-value'" and "1-a" becomes "_1-a".
        /// </summary>
        private string FormatMemberName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }
            if (char.IsDigit(name[0]))
            {
                return "_" + name;
            }
            if (System.Text.RegularExpressions.Regex.IsMatch(name, "[^a-zA-Z0-9_]"))
            {
                return "'" + name + "'";
            }
            return name;
        }
    }

    /// <summary>
    /// Writes the header of an exported declaration: kind, name, base type and interface list.
    /// </summary>
    internal class InterfaceWriter : ITypeKeyProvider
    {
        private readonly IEngineOptions options;
        private readonly ITypePredicate typePredicate;
        private readonly ITypeNameBuilder nameBuilder;
        private readonly ITypeIndexNamer indexNamer;
        private readonly ITypeNamer typeNamer;
        private readonly ITypeListProvider typeListProvider;

        public InterfaceWriter(IEngineOptions options, ITypePredicate typePredicate, ITypeNameBuilder nameBuilder, ITypeIndexNamer indexNamer, ITypeNamer typeNamer, ITypeListProvider typeListProvider)
        {
            this.options = options;
            this.typePredicate = typePredicate;
            this.nameBuilder = nameBuilder;
            this.indexNamer = indexNamer;
            this.typeNamer = typeNamer;
            this.typeListProvider = typeListProvider;
        }

        /// <summary>
        /// A running index is passed to the formatter. It starts at the generic argument count plus
        /// one, or at one, and the base type uses it. Each interface then uses the next value, so a
        /// non-generic type gives base 1 and interfaces 2, 3, while a type with two generic
        /// arguments gives base 3 and interfaces 4, 5. Enums get only "export enum Name".
        /// </summary>
        public string WriteDeclaration(System.Type type)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append("export ");
            AppendKind(type, builder);
            builder.Append(indexNamer.Format(type, 0));
            if (!type.IsEnum)
            {
                int index = type.IsGenericType ? type.GenericTypeArguments.Length + 1 : 1;
                // Base types listed among the built-in mappings are not written; AppendBaseType
                // also drops excluded base types.
                if (type.BaseType != null && System.Linq.Enumerable.All<MappingEntry>(BuiltInTypeMappings.GetMappings(), mapping => mapping.ClrType != type.BaseType))
                {
                    this.AppendBaseType(type, builder, index);
                }
                // Interfaces the base type already implements are dropped, since the base
                // declaration carries them.
                System.Type[] baseInterfaces = type.BaseType != null ? type.BaseType.GetInterfaces() : new System.Type[0];
                System.Collections.Generic.List<System.Type> knownTypes = typeListProvider.GetGeneratedTypes();
                System.Collections.Generic.List<System.Type> interfaces = System.Linq.Enumerable.ToList<System.Type>(System.Linq.Enumerable.Where<System.Type>(System.Linq.Enumerable.Where<System.Type>(System.Linq.Enumerable.Where<System.Type>(type.GetInterfaces(), candidate => !typePredicate.IsExcludedType(candidate)), candidate =>
                {
                    // With the All writer setting every non-excluded interface passes. Otherwise
                    // an interface must be equivalent to a generated type or have its generic
                    // definition among them.
                    return options.Writer == LoadOrder.All || (System.Linq.Enumerable.Any<System.Type>(knownTypes, known => App.Reflection.Proxies.TypeExtensions.IsEquivalentTo(known, candidate)) || candidate.IsGenericType && knownTypes.Contains(candidate.GetGenericTypeDefinition()));
                }), candidate => !System.Linq.Enumerable.Contains<System.Type>(baseInterfaces, candidate)));
                if (System.Linq.Enumerable.Any<System.Type>(interfaces))
                {
                    // Classes take "implements" and interfaces take "extends".
                    string keyword = type.IsClass ? "implements" : "extends";
                    builder.Append(" " + keyword + " ");
                    for (int i = 0; i < interfaces.Count; i++)
                    {
                        builder.Append(indexNamer.Format(interfaces[i], index = index + 1));
                        if (i < interfaces.Count - 1)
                        {
                            builder.Append(", ");
                        }
                    }
                }
            }
            return builder.ToString();
        }

        private void AppendBaseType(System.Type type, System.Text.StringBuilder builder, int index)
        {
            if (type.BaseType != null && System.Linq.Enumerable.All<MappingEntry>(BuiltInTypeMappings.GetMappings(), mapping => mapping.ClrType != type.BaseType) && !typePredicate.IsExcludedType(type.BaseType))
            {
                builder.Append(" ");
                builder.Append("extends ");
                builder.Append(indexNamer.Format(type.BaseType, index));
            }
        }

        /// <summary>
        /// The order matters: interfaces first, then abstract types that are not static, then
        /// enums. Anything else, static classes included, becomes "class".
        /// </summary>
        private static void AppendKind(System.Type type, System.Text.StringBuilder builder)
        {
            if (type.IsInterface)
            {
                builder.Append("interface");
            }
            else if (type.IsAbstract && !IsStaticClass(type))
            {
                builder.Append("abstract class");
            }
            else if (type.IsEnum)
            {
                builder.Append("enum");
            }
            else
            {
                builder.Append("class");
            }
            builder.Append(" ");
        }

        /// <summary>
        /// Static classes carry both Abstract and Sealed. AnsiClass is the zero value of its flag
        /// group, so HasFlag on it is true for every type and the result rests on the other two
        /// flags.
        /// </summary>
        private static bool IsStaticClass(System.Type type)
        {
            return type.Attributes.HasFlag(System.Reflection.TypeAttributes.Abstract) && type.Attributes.HasFlag(System.Reflection.TypeAttributes.Sealed) && type.Attributes.HasFlag(System.Reflection.TypeAttributes.AnsiClass);
        }
    }

    /// <summary>
    /// Builds the prefix that tells apart types sharing a namespace and simple name.
    /// </summary>
    internal class PrefixResolver : ITypeAliasProvider
    {
        private readonly IFlushable nameSource;
        private readonly ITypeSlugProvider suffixResolver;

        public PrefixResolver(IFlushable nameSource, ITypeSlugProvider suffixResolver)
        {
            this.nameSource = nameSource;
            this.suffixResolver = suffixResolver;
        }

        /// <summary>
        /// Unknown types get an empty prefix. When every entry with the same namespace and name
        /// comes from one assembly, only the index suffix is returned; otherwise the assembly name
        /// is prepended, so two Models.User types from assemblies Core and Api give "Core" plus
        /// suffix for one. More than one equivalent entry makes SingleOrDefault throw.
        /// </summary>
        public string ResolvePrefix(System.Type type)
        {
            System.Collections.Generic.List<TypeNameParts> entries = nameSource.GetNameParts();
            TypeNameParts match = System.Linq.Enumerable.SingleOrDefault<TypeNameParts>(entries, entry => App.Reflection.Proxies.TypeExtensions.IsEquivalentTo(entry.TargetType, type));
            if (match == null)
            {
                return string.Empty;
            }
            System.Collections.Generic.List<TypeNameParts> sameNamed = System.Linq.Enumerable.ToList<TypeNameParts>(System.Linq.Enumerable.Where<TypeNameParts>(nameSource.GetNameParts(), entry => entry.Namespace.Equals(match.Namespace) && entry.SimpleName.Equals(match.SimpleName)));
            string suffix = suffixResolver.ResolveIndexSuffix(type);
            if (System.Linq.Enumerable.ToList<TypeNameParts>(System.Linq.Enumerable.Where<TypeNameParts>(sameNamed, entry => entry.AssemblyName == match.AssemblyName)).Count == sameNamed.Count)
            {
                return suffix;
            }
            return string.Concat(match.AssemblyName, suffix);
        }
    }

    /// <summary>
    /// Numbers types that share namespace, simple name and assembly.
    /// </summary>
    internal class IndexSuffixResolver : ITypeSlugProvider
    {
        private readonly IFlushable nameSource;

        public IndexSuffixResolver(IFlushable nameSource)
        {
            this.nameSource = nameSource;
        }

        /// <summary>
        /// Single throws unless exactly one entry matches the type. Within the matching group, the
        /// first entry gets no suffix and later ones get their position, so three such types get
        /// "", "-1" and "-2".
        /// </summary>
        public string ResolveIndexSuffix(System.Type type)
        {
            System.Collections.Generic.List<TypeNameParts> entries = nameSource.GetNameParts();
            TypeNameParts reference = System.Linq.Enumerable.Single<TypeNameParts>(entries, entry => App.Reflection.Proxies.TypeExtensions.IsEquivalentTo(entry.TargetType, type));
            System.Collections.Generic.List<TypeNameParts> group = System.Linq.Enumerable.ToList<TypeNameParts>(System.Linq.Enumerable.Where<TypeNameParts>(entries, entry => entry.Namespace == reference.Namespace && entry.SimpleName == reference.SimpleName && entry.AssemblyName == reference.AssemblyName));
            int position = group.FindIndex(entry => App.Reflection.Proxies.TypeExtensions.IsEquivalentTo(entry.TargetType, type));
            bool hasSuffix = position > 0 && group.Count > 1;
            string suffix = hasSuffix ? System.String.Format("-{0}", position) : string.Empty;
            if (!hasSuffix)
            {
                return string.Empty;
            }
            return suffix;
        }
    }

    /// <summary>
    /// Maps the store interface directly onto System.IO calls.
    /// </summary>
    internal class FileSystem : IFileStore
    {
        public void DeleteFile(string path)
        {
            System.IO.File.Delete(path);
        }

        public void WriteAllText(string path, string contents)
        {
            // Backslashes become forward slashes only when the path already contains one, so mixed
            // separators are unified while backslash-only paths stay as given.
            if (path.Contains("/"))
            {
                path = path.Replace("\\", "/");
            }
            System.IO.FileInfo file = new System.IO.FileInfo(path);
            // Missing parent directories are created first, and File.WriteAllText then overwrites
            // any existing file.
            if (file.Directory != null && !file.Directory.Exists)
            {
                file.Directory.Create();
            }
            System.IO.File.WriteAllText(path, contents);
        }

        public void CreateDirectory(string path)
        {
            if (path.Contains("/"))
            {
                path = path.Replace("\\", "/");
            }
            System.IO.DirectoryInfo directory = new System.IO.DirectoryInfo(path);
            if (!directory.Exists)
            {
                directory.Create();
            }
        }

        public bool FileExists(string path)
        {
            return System.IO.File.Exists(path);
        }

        public bool DirectoryExists(string path)
        {
            return System.IO.Directory.Exists(path);
        }

        public string ReadText(string path)
        {
            return System.IO.File.ReadAllText(path);
        }

        public byte[] ReadBytes(string path)
        {
            return System.IO.File.ReadAllBytes(path);
        }

        /// <summary>
        /// GetFiles without options lists only the top directory, and full paths are returned.
        /// </summary>
        public string[] ListFiles(string path)
        {
            return System.Linq.Enumerable.ToArray<string>(System.Linq.Enumerable.Select<System.IO.FileInfo, string>(new System.IO.DirectoryInfo(path).GetFiles(), file => file.FullName));
        }

        public string[] ListDirectories(string path)
        {
            return System.Linq.Enumerable.ToArray<string>(System.Linq.Enumerable.Select<System.IO.DirectoryInfo, string>(new System.IO.DirectoryInfo(path).GetDirectories(), directory => directory.FullName));
        }

        /// <summary>
        /// Directory.Delete without the recursive flag throws IOException for a directory that is
        /// not empty.
        /// </summary>
        public void DeleteDirectory(string path)
        {
            System.IO.Directory.Delete(path);
        }
    }

    /// <summary>
    /// Turns created and changed events for one file into a plain changed event.
    /// </summary>
    internal class FileWatcher : INotifier
    {
        /// <summary>
        /// Each instance owns its watcher, so each Watch call points this instance's watcher at a
        /// new path and adds its handlers to it.
        /// </summary>
        private readonly System.IO.FileSystemWatcher watcher = new System.IO.FileSystemWatcher();
        /// <summary>
        /// Handler list updated lock-free by the two methods below and read when a file event
        /// fires.
        /// </summary>
        private System.EventHandler changed;

        /// <summary>
        /// Combines the handler into a snapshot and swaps it in only if the field still holds that
        /// snapshot; if another thread changed it in between, the loop retries with the newer
        /// value.
        /// </summary>
        public void AddChanged(System.EventHandler handler)
        {
            System.EventHandler current = changed;
            System.EventHandler previous;
            do
            {
                previous = current;
                System.EventHandler combined = (System.EventHandler)System.Delegate.Combine(previous, handler);
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref changed, combined, previous);
            }
            while ((object)current != (object)previous);
        }

        /// <summary>
        /// Same compare-and-swap retry as AddChanged, removing instead of combining.
        /// </summary>
        public void RemoveChanged(System.EventHandler handler)
        {
            System.EventHandler current = changed;
            System.EventHandler previous;
            do
            {
                previous = current;
                System.EventHandler remaining = (System.EventHandler)System.Delegate.Remove(previous, handler);
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref changed, remaining, previous);
            }
            while ((object)current != (object)previous);
        }

        /// <summary>
        /// The directory becomes the watch path and the file name the filter. A path with no parent
        /// directory does nothing. Each call subscribes OnFileChanged again, so after two calls a
        /// single file event raises the changed event twice.
        /// </summary>
        public void Watch(string path)
        {
            System.IO.FileInfo file = new System.IO.FileInfo(path);
            string directory = file.Directory?.FullName;
            string fileName = file.Name;
            if (directory != null)
            {
                watcher.Path = directory;
                watcher.Filter = fileName;
                watcher.Created += new System.IO.FileSystemEventHandler(OnFileChanged);
                watcher.Changed += new System.IO.FileSystemEventHandler(OnFileChanged);
                // Raising is switched on only after path, filter and handlers are in place.
                watcher.EnableRaisingEvents = true;
            }
        }

        /// <summary>
        /// Created and Changed both end here. FileSystemWatcher raises them on thread-pool threads,
        /// and the handler list is read once for the invocation.
        /// </summary>
        private void OnFileChanged(object sender, System.IO.FileSystemEventArgs e)
        {
            changed?.Invoke(this, System.EventArgs.Empty);
        }
    }
}
