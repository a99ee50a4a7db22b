/*
 * Emits one ES-style import line per type, in list order. Each line names the type's definition
 * and points to its path relative to modulePath. Types the namer reports as registered are
 * imported under the alias from GetGenericTypeIndexName, for example "import { Name as Alias }
 * from 'path';".
 */
using App.Contracts;
using App.Reflection.Proxies;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace App.Sync
{
    class ImportGenerator : ITypeListFormatter
    {
        private readonly ITypeNamer typeNamer;
        private readonly ITypeNameFormatter typeNameFormatter;

        public ImportGenerator(ITypeNamer namer, ITypeNameFormatter nameFormatter)
        {
            typeNamer = namer;
            typeNameFormatter = nameFormatter;
        }

        public string BuildImports(List<Type> types, string modulePath)
        {
            var output = new StringBuilder();

            types.ForEach((type) =>
            {
                var name = typeNamer.GetDefinitionName(type);
                var path = typeNameFormatter.ResolveRelativeTypePath(modulePath, type);
                if (typeNamer.IsTypeRegistered(type))
                {
                    var alias = typeNamer.GetGenericTypeIndexName(type);
                    // AppendLine ends each import with Environment.NewLine.
                    output.AppendLine("import { " + name + " as " + alias + " } from '" + path + "';");
                }
                else
                {
                    output.AppendLine("import { " + name + " } from '" + path + "';");
                }
            });

            return output.ToString();
        }
    }
}
