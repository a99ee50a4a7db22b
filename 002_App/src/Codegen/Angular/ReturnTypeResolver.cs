/*
 * Chooses the return type text for an operation. The result is "void" when there is no return or
 * it is named void, and a placeholder such as "$returnType" when the type comes from an inline
 * definition, schema or CLR type. Otherwise it is the declared type name. Union returns are joined
 * with " | ", and ToPascalTypeName and ToPascalSegment flatten dotted member names into one
 * identifier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Abstractions;
using Codegen.Core;

namespace Codegen.Angular
{
    internal class ReturnTypeResolver : IIdentifierNamer
    {
        public string ResolveReturnType(IOperation operation)
        {
            if (operation.GetReturn() == null)
            {
                return "void";
            }

            if (operation.GetReturn().GetTypeName() == "void")
            {
                return "void";
            }

            if (operation.GetReturn().GetInlineType() != null)
            {
                return "$returnType";
            }

            if (operation.GetReturn().UnionMembers != null &&
                operation.GetReturn().UnionMembers.Any())
            {
                List<string> members = new List<string>();

                // Only inline, schema or CLR-backed members take a numbered placeholder and
                // advance this counter, so ["Foo", inline, schema] yields "Foo | $returnUnion0 |
                // $returnUnion1". Members with a blank name are dropped.
                int unionIndex = 0;

                foreach (UnionMember member in operation.GetReturn().UnionMembers)
                {
                    if (member.GetInlineType() != null)
                    {
                        members.Add($"$returnUnion{unionIndex}");

                        unionIndex++;

                        continue;
                    }

                    if (member.GetSchema() != null ||
                        member.GetClrType() != null)
                    {
                        members.Add($"$returnUnion{unionIndex}");

                        unionIndex++;

                        continue;
                    }

                    if (string.IsNullOrWhiteSpace(member.GetTypeName()))
                    {
                        continue;
                    }
                    string typeName = member.GetTypeName();

                    if (typeName.Contains('.'))
                    {
                        typeName = ToPascalTypeName(typeName);
                    }

                    members.Add(typeName);
                }

                // Duplicate names collapse, keeping first-seen order. If every member was dropped,
                // the union is ignored and the checks below decide.
                List<string> distinctMembers = members.Distinct()
                    .ToList();
                if (distinctMembers.Any())
                {
                    return string.Join(" | ", distinctMembers);
                }
            }
            // A return with neither schema nor CLR type keeps its own name, or "void" if it has
            // none; anything else falls back to the "$returnType" placeholder.
            if (operation.GetReturn().GetSchema() == null)
            {
                if (operation.GetReturn().GetClrType() == null)
                {
                    return operation.GetReturn().GetTypeName() ?? "void";
                }
            }

            return "$returnType";
        }

        /// <summary>
        /// Joins the dotted segments without separators, e.g. "api.user_profile" becomes "Api" +
        /// "UserProfile" = "ApiUserProfile".
        /// </summary>
        private string ToPascalTypeName(string typeName)
        {
            string[] segments = typeName.Split(new[] { '.' });

            return string.Join("", segments.Select(x => ToPascalSegment(x)));
        }

        private string ToPascalSegment(string segment)
        {
            if (string.IsNullOrEmpty(segment))
            {
                return segment;
            }

            // Underscored segments capitalise each word and lower-case the rest of it. A plain
            // segment only capitalises its first character and keeps the rest as written; empty
            // words from doubled underscores add nothing.
            if (segment.Contains('_'))
            {
                string[] words = segment.Split(new[] { '_' });

                return string.Join("",
                    words.Select(x => !string.IsNullOrEmpty(x)
                        ? char.ToUpper(x[0]) + x.Substring(1)
                            .ToLowerInvariant()
                        : ""));
            }

            return char.ToUpper(segment[0]) + segment.Substring(1);
        }
    }
}
