/*
 * Renders a TypeMapping's members as text, one formatted signature per member, optionally preceded
 * by a header line from the member formatter. When the type filter's EmitDuplicateGroups check
 * returns true, the member list is rebuilt in a fresh builder, so only the second pass reaches the
 * output.
 */
using System.Text;

using App.Contracts;
using App.Reflection.Proxies;

namespace App.Sync
{
    class ItemsBlockBuilder : IMemberNamer
    {
        readonly IMemberFormatter memberFormatter;
        readonly IDescriptorFormatter descriptorFormatter;
        readonly ITypeFilter typeFilter;

        public ItemsBlockBuilder(IMemberFormatter memberFormatter, IDescriptorFormatter descriptorFormatter, ITypeFilter typeFilter)
        {
            this.memberFormatter = memberFormatter;
            this.descriptorFormatter = descriptorFormatter;
            this.typeFilter = typeFilter;
        }

        public string Generate(TypeMapping mapping)
        {
            var count = mapping.Members.Count;

            var items = new StringBuilder();

            AppendMembers(mapping, count, items);

            if (typeFilter.EmitDuplicateGroups(null))
            {
                items = new StringBuilder();

                AppendMembers(mapping, count, items);
            }

            var result = new StringBuilder();

            var header = memberFormatter.Build(mapping);

            // A null or empty header adds no line, so the output then starts with the first
            // member.
            if (!string.IsNullOrEmpty(header))
            {
                result.AppendLine(header);
            }

            result.Append(items);

            return result.ToString();
        }

        void AppendMembers(TypeMapping mapping, int count, StringBuilder items)
        {
            var last = count - 1;

            for (int index = 0; index < count; index++)
            {
                var member = mapping.Members[index];

                items.AppendLine(descriptorFormatter.FormatSignature(member, true, true));

                // Blank lines go only between members: three members give m0, blank, m1, blank, m2
                // with no trailing blank; zero members give empty text.
                if (last > index)
                {
                    items.AppendLine();
                }
            }
        }
    }
}
