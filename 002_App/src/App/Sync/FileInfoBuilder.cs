/*
 * Turns a TypeMapping into a TypeDescriptor for one generated .ts file. CreateGeneratedFile first
 * resets the shared type selection, reserved characters and type groups. It then builds the target
 * path, renders the content through the member namer and checks it with the convention resolver.
 * Dependencies are read back from the selection last, so the reset at the start keeps entries from
 * a previously built file out of this one.
 */
using System.IO;
using System.Linq;

using App.Contracts;
using App.Reflection.Proxies;

namespace App.Sync
{
    class FileInfoBuilder : IMemberResolver
    {
        readonly ITypeSelection typeSelection;
        readonly IEngineOptions options;
        readonly ICharSet charSet;
        readonly IConventionResolver conventionResolver;
        readonly ITypeNamer typeNamer;
        readonly IMemberNamer memberNamer;

        public FileInfoBuilder(ITypeSelection typeSelection, IEngineOptions options, ICharSet charSet, IConventionResolver conventionResolver, ITypeNamer typeNamer, IMemberNamer memberNamer)
        {
            this.typeSelection = typeSelection;
            this.options = options;
            this.charSet = charSet;
            this.conventionResolver = conventionResolver;
            this.typeNamer = typeNamer;
            this.memberNamer = memberNamer;
        }

        public TypeDescriptor CreateGeneratedFile(TypeMapping mapping)
        {
            typeSelection.Clear();
            charSet.ResetReservedCharacters();
            typeNamer.ClearTypeGroups();

            // A null mapping name becomes the empty string, so Concat's Replace never sees null
            // and the file sits at the root of the path.
            var modelGenerationPath = mapping.Name ?? string.Empty;
            var modelFileName = mapping.Label;

            // With an output directory the path is prefixed by the directory's full name;
            // otherwise it stays relative with no leading separator.
            string fileName = options.OutputDirectory != null
                ? ConcatWithOutputDirectory(modelGenerationPath, modelFileName)
                : Concat(modelGenerationPath, modelFileName, true);

            // The mapping's own kind wins; the global format is only the fallback.
            var casing = mapping.Kind ?? options.Format;
            var content = memberNamer.Generate(mapping);
            var validation = conventionResolver.CreateValidationResult(casing, fileName, content);

            var descriptor = new TypeDescriptor();

            descriptor.Folder = modelGenerationPath;
            // FileName always gets ".ts", while Concat adds it only when missing.
            descriptor.FileName = modelFileName + ".ts";
            descriptor.Content = content;
            // Mapping-based files have no backing CLR type.
            descriptor.ClrType = null;
            descriptor.FilePath = fileName;
            descriptor.WriteStatus = validation;
            descriptor.Dependencies = typeSelection.GetCollectedTypes().ToList();

            return descriptor;
        }

        string ConcatWithOutputDirectory(string generationPath, string fileName)
        {
            // Concat with insertStart false supplies the leading separator that joins the relative
            // part to FullName.
            return options.OutputDirectory.FullName + Concat(generationPath, fileName, false);
        }

        /// <summary>
        /// Example on Unix: generationPath "models/api" and fileName "User" give
        /// "/models/api/User.ts" with insertStart false and "models/api/User.ts" with insertStart
        /// true. An empty path gives "/User.ts" or "User.ts".
        /// </summary>
        string Concat(string generationPath, string fileName, bool insertStart = true)
        {
            // Forward slashes are converted to the platform separator before the separator checks
            // below.
            var path = generationPath.Replace("/",$"{Path.DirectorySeparatorChar}");

            var name = fileName.EndsWith(".ts") ? fileName : fileName + ".ts";

            if (!insertStart)
            {
                if (string.IsNullOrEmpty(path))
                {
                    return $"{Path.DirectorySeparatorChar}{name}";
                }

                var start = !path.StartsWith($"{Path.DirectorySeparatorChar}") ? $"{Path.DirectorySeparatorChar}" : "";

                if (!path.EndsWith($"{Path.DirectorySeparatorChar}"))
                {
                    path = path + Path.DirectorySeparatorChar;
                }

                return start + path + name;
            }

            if (string.IsNullOrEmpty(path))
            {
                return name;
            }

            if (!path.EndsWith($"{Path.DirectorySeparatorChar}"))
            {
                path = path + Path.DirectorySeparatorChar;
            }

            return path + name;
        }
    }
}
