/*
 * Holds one operation's parsed parameter data as private fields behind Get/Set pairs, with no
 * validation or derived values. In this code, PathTemplateRewriter reads only GetUseOptionsPrefix
 * from it.
 */
using System.Collections.Generic;
using Abstractions;

namespace Codegen.Core
{
    /// <summary>
    /// The parsed parameters of one operation: their declarations, counts, imports and
    /// options-object settings; collections start empty and strings empty, except
    /// OptionsTypeName, which starts null.
    /// </summary>
    internal class ParametersParseResult
    {
        /// <summary>
        /// Setters store whatever they receive, including null, so these defaults hold only until a
        /// caller replaces them.
        /// </summary>
        private string parameterList = "";

        /// <summary>
        /// GetImportedTypes and GetParameters return the stored list itself, so a caller adding to
        /// it changes this object.
        /// </summary>
        private List<ExtraSetting> importedTypes = new List<ExtraSetting>();

        private bool hasLiteralUnionParameters;

        private bool includeModels;

        /// <summary>
        /// This is kept apart from optionalParameterCount, and nothing here checks that the two add
        /// up to the size of the parameters list.
        /// </summary>
        private int requiredParameterCount;

        private int optionalParameterCount;

        /// <summary>
        /// When true, PathTemplateRewriter writes path arguments as "options.x", or as "options?.x"
        /// when no parameter is required, instead of the bare variable name.
        /// </summary>
        private bool useOptionsPrefix;

        private string optionsTypeName;

        private List<IParameter> parameters = new List<IParameter>();

        public string GetParameterList() => parameterList;

        public void SetParameterList(string value) => parameterList = value;

        public List<ExtraSetting> GetImportedTypes() => importedTypes;

        public void SetImportedTypes(List<ExtraSetting> value) => importedTypes = value;

        public bool GetHasLiteralUnionParameters() => hasLiteralUnionParameters;

        public void SetHasLiteralUnionParameters(bool value) => hasLiteralUnionParameters = value;

        public bool GetIncludeModels() => includeModels;

        public void SetIncludeModels(bool value) => includeModels = value;

        public int GetRequiredParameterCount() => requiredParameterCount;

        public void SetRequiredParameterCount(int value) => requiredParameterCount = value;

        public int GetOptionalParameterCount() => optionalParameterCount;

        public void SetOptionalParameterCount(int value) => optionalParameterCount = value;

        public bool GetUseOptionsPrefix() => useOptionsPrefix;

        public void SetUseOptionsPrefix(bool value) => useOptionsPrefix = value;

        /// <summary>
        /// This is the only member exposed as a property, and its getter and setter pass straight
        /// through to optionsTypeName.
        /// </summary>
        public string OptionsTypeName
        {
            get => optionsTypeName;
            set => optionsTypeName = value;
        }

        public List<IParameter> GetParameters() => parameters;

        public void SetParameters(List<IParameter> value) => parameters = value;

        /// <summary>
        /// The parameter declarations that the parameter list joins, one per parameter, e.g.
        /// "page?: number".
        /// </summary>
        public List<string> Declarations { get; set; } = new List<string>();
    }
}
