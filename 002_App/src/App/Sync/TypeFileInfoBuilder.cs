/*
 * Builds the TypeDescriptor for one generated .ts file from a CLR type. It resets the shared type
 * selection, reserved characters and type groups, then takes the folder from the type labeler and
 * the text from the declaration writer. It names the file after the full type name and validates
 * the content with the convention resolver. Dependencies are read last so they reflect this file
 * only.
 */
using System;
using System.IO;
using System.Linq;

using App.Contracts;
using App.Reflection.Proxies;

namespace App.Sync
{
    class TypeFileInfoBuilder : ITypeMemberResolver
    {
        readonly ICharSet charSet;
        readonly ITypeLabeler typeLabeler;
        readonly ITypeLabelProvider typeLabelProvider;
        readonly ITypeNamer typeNamer;
        readonly ITypeSelection typeSelection;
        readonly IConventionResolver conventionResolver;
        readonly IEngineOptions options;
        readonly ITypeInfoProvider typeInfoProvider;
        readonly ITypeFilter typeFilter;

        public TypeFileInfoBuilder(ICharSet charSet, ITypeLabeler typeLabeler, ITypeLabelProvider typeLabelProvider, ITypeNamer typeNamer, ITypeSelection typeSelection, IConventionResolver conventionResolver, IEngineOptions options, ITypeInfoProvider typeInfoProvider, ITypeFilter typeFilter)
        {
            this.charSet = charSet;
            this.typeLabeler = typeLabeler;
            this.typeLabelProvider = typeLabelProvider;
            this.typeNamer = typeNamer;
            this.typeSelection = typeSelection;
            this.conventionResolver = conventionResolver;
            this.options = options;
            this.typeInfoProvider = typeInfoProvider;
            this.typeFilter = typeFilter;
        }

        public TypeDescriptor CreateGeneratedFile(Type type)
        {
            typeSelection.Clear();
            charSet.ResetReservedCharacters();
            typeNamer.ClearTypeGroups();

            var modelFilePath = typeLabeler.GetOutputPath(type);
            var content = typeLabelProvider.WriteTypeDeclaration(type);

            // When the duplicate-group check returns true the declaration is written again and the
            // first result is discarded.
            if (typeFilter.EmitDuplicateGroups(type))
            {
                content = typeLabelProvider.WriteTypeDeclaration(type);
            }

            var modelFileName = typeNamer.GetFullTypeName(type) + ".ts";

            // Pieces are joined as they stand, with no separator added: "/out" + "/models/" +
            // "User.ts" gives "/out/models/User.ts", so the folder path carries its own
            // separators.
            string targetFile = options.OutputDirectory != null
                ? Concat(modelFilePath, modelFileName)
                : modelFilePath.Replace("/", $"{Path.DirectorySeparatorChar}") + modelFileName;

            // The type's own schema casing wins over the global format.
            var casing = typeInfoProvider.ResolveDefinition(type)?.Casing ?? options.Format;

            var validation = conventionResolver.CreateValidationResult(casing, targetFile, content);

            TypeDescriptor c = new TypeDescriptor();
            
            c.Folder = modelFilePath;
            c.FileName = modelFileName;
            c.Content = content;
            // A WrappedType is stored as its inner type; other types are stored unchanged.
            c.ClrType = Unwrap(type);
            c.FilePath = targetFile;
            c.WriteStatus = validation;
            c.Dependencies = typeSelection.GetCollectedTypes().ToList();

            return c;
        }

        static Type Unwrap(Type type)
        {
            return type is WrappedType wrapped ? wrapped.Inner : type;
        }

        string Concat(string generationPath, string fileName)
        {
            return options.OutputDirectory.FullName + generationPath.Replace("/", $"{Path.DirectorySeparatorChar}") + fileName;
        }
    }
}
