/*
 * Turns element metadata into signature text, using one of two paths. A type list with entries is
 * expanded by substituting each item key in its pattern. Otherwise Pattern is used as a composite
 * format string, with each type argument first resolved to its base definition and then named.
 * Every result has its characters registered as reserved with the char set, and it is re-indented
 * by brace depth only when format is true and plain is false. Service-source types are expanded
 * through their own builder lists instead of being named directly.
 */
using System;
using System.Linq;
using System.Text;
using App.Contracts;
using App.Reflection.Proxies;

namespace App.Sync
{
    internal class MethodSignatureFormatter : IDescriptorFormatter
    {
        private readonly ITypeInfoProvider _typeService;

        private readonly ICharSet _charSet;

        private readonly ITypeNameBuilder _typeNameBuilder;

        public MethodSignatureFormatter(ITypeInfoProvider typeService, ICharSet charSet, ITypeNameBuilder typeNameBuilder)
        {
            _typeService = typeService;
            _charSet = charSet;
            _typeNameBuilder = typeNameBuilder;
        }

        public string FormatSignature(ElementMetadata metadata, bool format, bool plain)
        {
            string text;
            var typeList = metadata as ScriptTypeList;
            if (typeList != null && typeList.HasEntries)
            {
                text = FormatList(typeList);
            }
            else
            {
                // Null type arguments resolve to null and then format as empty strings, so their
                // {n} placeholders still get filled.
                object[] arguments = metadata.TypeArguments.Select(ResolveArgument).Select(GetArgumentName).ToArray();
                // Without type arguments the pattern is returned untouched, so braces in it are
                // never treated as format items.
                text = metadata.TypeArguments.Any() ? string.Format(metadata.Pattern, arguments) : metadata.Pattern;
            }

            // Registration happens before the early returns, so it occurs on every call whatever
            // the flags are.
            _charSet.AddReservedCharacters(text.ToCharArray());
            if (plain)
            {
                return text;
            }

            if (!format)
            {
                return text;
            }

            // Reached only when format is true and plain is false.
            return IndentLines(text, plain);
        }

        /// <summary>
        /// Service sources pass through unchanged. Other types are replaced by the base type of
        /// their resolved definition, or kept as they are when there is none.
        /// </summary>
        private Type ResolveType(Type type)
        {
            if (type is IServiceSource)
            {
                return type;
            }

            return _typeService.ResolveDefinition(type)?.BaseType() ?? type;
        }

        private string GetTypeName(Type type)
        {
            var serviceSource = type as IServiceSource;
            if (serviceSource != null)
            {
                return FormatList(serviceSource);
            }

            return _typeNameBuilder.ToTypeScriptName(type);
        }

        private string FormatList(IServiceSource serviceSource)
        {
            var typeList = serviceSource.Builder;
            return FormatList(typeList);
        }

        /// <summary>
        /// Keys are substituted longest first so a short key cannot overwrite part of a longer one;
        /// for example, "TKey" is replaced before "T". Templates insert their literal Template
        /// text. Other items insert a recursively expanded nested list or the TypeScript name of
        /// their resolved target type. An item with neither a nested list nor a target type leaves
        /// its key in the text.
        /// </summary>
        private string FormatList(ScriptTypeList typeList)
        {
            var text = typeList.Pattern;
            foreach (var replacement in typeList.Items.OrderByDescending(x => x.Key.Length))
            {
                string value;
                var template = replacement as TemplateConfig;
                if (template != null)
                {
                    value = template.Template;
                    if (text.IndexOf(replacement.Key, StringComparison.Ordinal) >= 0)
                    {
                        text = text.Replace(replacement.Key, value);
                    }
                }
                else if (text.IndexOf(replacement.Key, StringComparison.Ordinal) >= 0)
                {
                    if (replacement.Nested != null)
                    {
                        value = FormatList(replacement.Nested);
                    }
                    else
                    {
                        if (replacement.TargetType == null)
                        {
                            continue;
                        }

                        var type = _typeService.ResolveDefinition(replacement.TargetType)?.BaseType() ?? replacement.TargetType;
                        value = _typeNameBuilder.ToTypeScriptName(type);
                    }

                    text = text.Replace(replacement.Key, value);
                }
            }

            return text;
        }

        /// <summary>
        /// Splits on '\n', drops blank lines and, when keepFormatting is false, trims each line and
        /// prefixes it with two spaces. A line following one that ends in "{" raises the depth by
        /// one, and a line ending in "}" lowers it. For example, "a {\nb\n}" becomes "\r\n  a {\r\n
        /// b\r\n  }", so the output starts with a line break.
        /// </summary>
        private static string IndentLines(string text, bool keepFormatting)
        {
            var depth = 0;
            var opened = false;
            var stringBuilder = new StringBuilder();
            var indentPrefix = keepFormatting ? string.Empty : "  ";
            var lines = text.Split('\n').Select(x => keepFormatting ? x : indentPrefix + x.Trim()).ToList();
            for (var i = 0; i < lines.Count; i++)
            {
                var line = lines[i];
                if (keepFormatting)
                {
                    if (string.IsNullOrEmpty(line.Trim()))
                    {
                        continue;
                    }
                }
                else if (string.IsNullOrWhiteSpace(line))
                {
                    continue;
                }

                if (opened)
                {
                    depth++;
                }

                if (line.EndsWith("}"))
                {
                    depth--;
                }

                if (depth == 0)
                {
                    if (keepFormatting)
                    {
                        // With keepFormatting, a closing last line is pushed onto its own line,
                        // and other depth-0 lines are appended without a break.
                        if (lines.Count - 1 == i && line.Contains("}"))
                        {
                            stringBuilder.AppendLine();
                            stringBuilder.Append(line);
                        }
                        else
                        {
                            stringBuilder.Append(line);
                        }
                    }
                    else
                    {
                        stringBuilder.Append("\r\n" + line);
                    }

                    opened = line.EndsWith("{");
                }
                else
                {
                    var indent = string.Empty;
                    for (var x = 0; x < depth; x++)
                    {
                        indent += "  ";
                    }

                    stringBuilder.Append("\r\n" + indent + line);
                    opened = line.EndsWith("{");
                }
            }

            return stringBuilder.ToString();
        }

        private Type ResolveArgument(Type type)
        {
            if (type != null)
            {
                return ResolveType(type);
            }

            return null;
        }

        private string GetArgumentName(Type type)
        {
            if (type != null)
            {
                return GetTypeName(type);
            }

            return string.Empty;
        }
    }
}
