using System;
using System.Text.RegularExpressions;
using Codegen.Core;

namespace Codegen.Angular
{
    /// <summary>
    /// Settles the names of an operation parameter before generated code reads them: Name and
    /// OriginalName stand in for each other when one is missing, VariableName becomes a valid
    /// TypeScript identifier, and the type placeholder key is set.
    /// </summary>
    internal class BodyParameterHelper
    {
        private static readonly Regex Identifier = new Regex("^[A-Za-z_$][A-Za-z0-9_$]*$");
        private static readonly SchemaNameHelper Names = new SchemaNameHelper();

        /// <summary>
        /// Settles the names of a parameter before operations are grouped into services.
        /// </summary>
        public void Register(IParameter parameter)
        {
            EnsureNames(parameter);
        }

        /// <summary>
        /// A name that is already a valid identifier is kept as the variable name; any other, such
        /// as "X-Request-Id", is camel-cased and stripped to one, "xRequestId". A variable name set
        /// earlier, or a missing name, is left alone.
        /// </summary>
        public static void PrettyName(IParameter parameter)
        {
            if (string.IsNullOrEmpty(parameter.Name) ||
                parameter.VariableName != parameter.Name ||
                Identifier.IsMatch(parameter.Name))
            {
                return;
            }

            parameter.VariableName = Names.ToIdentifier(CamelCaseConverter.ToCamelCase(parameter.Name));
        }

        public static void EnsureNames(IParameter parameter)
        {
            if (string.IsNullOrEmpty(parameter.Name))
            {
                parameter.Name = parameter.OriginalName;
            }

            if (string.IsNullOrEmpty(parameter.OriginalName))
            {
                parameter.OriginalName = parameter.Name;
            }

            PrettyName(parameter);
        }

        public static void Prepare(IParameter parameter)
        {
            EnsureNames(parameter);
        }

        /// <summary>
        /// Sets the type placeholder key, "$param" + VariableName + "Type", on a parameter that
        /// carries a type name or CLR type and has no key yet.
        /// </summary>
        public static void EnsureTypeNameSet(IParameter parameter)
        {
            EnsureNames(parameter);
            if (string.IsNullOrEmpty(parameter.GetTypeKey()) &&
                (parameter.GetTypeName() != null || parameter.GetClrType() != null))
            {
                parameter.SetTypeName("$param" + parameter.VariableName + "Type");
            }
        }

        /// <summary>
        /// Throws when the parameter has no name at all, since no variable could then refer to it.
        /// </summary>
        public static void EnsureValid(IParameter parameter)
        {
            if (string.IsNullOrEmpty(parameter.Name) && string.IsNullOrEmpty(parameter.OriginalName))
            {
                throw new InvalidOperationException("Body parameter has neither a name nor an original name.");
            }

            EnsureNames(parameter);
        }
    }
}
