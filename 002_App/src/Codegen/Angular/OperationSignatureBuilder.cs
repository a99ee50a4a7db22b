/*
 * Builds the TypeScript parameter list for a generated service method from an operation's
 * parameters. Alongside the list it returns the required and optional counts, the declarations and
 * the types that must be imported. At or above a configured parameter count, the parameters are
 * packed into one inline "options" object type; below it, each becomes its own parameter, with
 * required ones first. GenerateParameterType chooses the type text and records every model or
 * system type it uses in a shared list. That list becomes a callback that imports each type under
 * its local alias when invoked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Abstractions;
using App.Reflection.Proxies;
using Codegen.Core;

namespace Codegen.Angular
{
    /// <summary>
    /// Builds the parameter signature of a generated service method.
    /// </summary>
    internal class OperationSignatureBuilder : IPropertyTupleBuilder
    {
        public (string, Action<ExpressionWriter>, ParametersParseResult) BuildOperationSignature(IOperation operation, GeneratorOptions options)
        {
            if (operation == null)
            {
                throw new ArgumentNullException(nameof(operation));
            }
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }

            var paramInfo = new ParametersParseResult();

            var typeDeclarations = new List<string>();

            var importedTypes = new List<ExtraSetting>();

            // With no parameters, the result carries an empty list and no import callback, and no
            // counts are set.
            if (operation.GetParameters() == null || !operation.GetParameters().Any())
            {
                paramInfo.SetParameterList("");
                return ("", null, paramInfo);
            }

            var parameters = operation.GetParameters().ToList();

            Action<ExpressionWriter> importTypes;

            // A threshold of zero or less turns the options object off. With a threshold of 3, an
            // operation with 3 or more parameters gets a single "options" parameter.
            if (options.GetOptionsThreshold() > 0 && parameters.Count >= options.GetOptionsThreshold())
            {
                var typeName = GenerateInlineOptionsType(operation.GetRawOperationName(), parameters, importedTypes);

                // The options parameter is optional only when every inner parameter is optional,
                // so it counts as one required or one optional parameter. The individual
                // parameters are still stored on the result alongside the options type name.
                var hasRequiredParams = parameters.Any(p => p.IsRequired());
                var optionalModifier = hasRequiredParams ? "" : "?";

                typeDeclarations.Add("options" + optionalModifier + ": " + typeName);

                if (hasRequiredParams)
                {
                    paramInfo.SetRequiredParameterCount(1);
                    paramInfo.SetOptionalParameterCount(0);
                }
                else
                {
                    paramInfo.SetRequiredParameterCount(0);
                    paramInfo.SetOptionalParameterCount(1);
                }

                paramInfo.SetUseOptionsPrefix(true);
                paramInfo.OptionsTypeName = typeName;

                paramInfo.SetParameters(parameters);
            }
            else
            {
                // Required parameters are declared before optional ones whatever their order in
                // the operation, since TypeScript does not allow a required parameter after an
                // optional one.
                var requiredParams = parameters.Where(p => p.IsRequired()).ToList();
                var optionalParams = parameters.Where(p => !p.IsRequired()).ToList();

                foreach (var details in requiredParams)
                {
                    BodyParameterHelper.EnsureTypeNameSet(details);
                    var declaration = GenerateParameterDeclaration(details, false, importedTypes);
                    typeDeclarations.Add(declaration);
                    paramInfo.SetRequiredParameterCount(paramInfo.GetRequiredParameterCount() + 1);
                }

                foreach (var details in optionalParams)
                {
                    BodyParameterHelper.EnsureTypeNameSet(details);
                    var declaration = GenerateParameterDeclaration(details, true, importedTypes);
                    typeDeclarations.Add(declaration);
                    paramInfo.SetOptionalParameterCount(paramInfo.GetOptionalParameterCount() + 1);
                }
            }

            // The flag is set when any parameter has only a textual type name containing " | ",
            // with neither a model nor a system type behind it.
            paramInfo.SetHasLiteralUnionParameters(operation.GetParameters().Any(p => !string.IsNullOrWhiteSpace(p.TypeName) && p.GetModelType() == null && p.GetSystemType() == null && p.TypeName.Contains(" | ")));
            var typeDeclaration = string.Join(", ", typeDeclarations);
            paramInfo.SetParameterList(typeDeclaration);
            paramInfo.Declarations = typeDeclarations;
            paramInfo.SetImportedTypes(importedTypes);
            importTypes = null;

            // The callback is created only when something was imported, so a null second item
            // means there is nothing to import. For each entry it imports the source type if
            // present, otherwise the CLR type, and it skips entries that have neither.
            if (importedTypes.Any())
            {
                importTypes = (executor) =>
                {
                    foreach (var type in importedTypes)
                    {
                        if (type.GetSourceType() != null)
                        {
                            executor.Import(type.LocalName, type.GetSourceType());
                        }
                        else if (type.GetClrType() != null)
                        {
                            executor.Import(type.LocalName, type.GetClrType());
                        }
                    }
                };
            }

            return (paramInfo.GetParameterList(), importTypes, paramInfo);
        }

        private string GenerateInlineOptionsType(string rawOperationName, List<IParameter> parameters, List<ExtraSetting> importedTypes)
        {
            var properties = new List<string>();
            foreach (var parameter in parameters)
            {
                BodyParameterHelper.EnsureTypeNameSet(parameter);
                var propertyName = parameter.PropertyName;
                var propertyType = GenerateParameterType(parameter, importedTypes);
                // An array parameter gets a "[]" suffix unless its type text already contains one
                // or is written as Array<...>.
                if (parameter.IsArray() && !propertyType.Contains("[]") && !propertyType.StartsWith("Array<"))
                {
                    propertyType += "[]";
                }
                var optionalModifier = parameter.IsRequired() ? "" : "?";
                properties.Add("  " + propertyName + optionalModifier + ": " + propertyType + ";");
            }

            // Properties are trimmed and joined on one line. A required "id" of type string and an
            // optional array "tags" of type string give "{ id: string; tags?: string[]; }". The
            // property name is used here, while separate parameters use the variable name.
            return "{ " + string.Join(" ", properties.Select(p => p.Trim())) + " }";
        }

        private string GenerateParameterDeclaration(IParameter parameter, bool isOptional, List<ExtraSetting> importedTypes)
        {
            var name = parameter.VariableName;
            var optionalModifier = isOptional ? "?" : "";
            var paramTypeName = GenerateParameterType(parameter, importedTypes);
            if (parameter.IsArray() && !paramTypeName.Contains("[]") && !paramTypeName.StartsWith("Array<"))
            {
                paramTypeName += "[]";
            }
            return name + optionalModifier + ": " + paramTypeName;
        }

        private string GenerateParameterType(IParameter openApiParameter, List<ExtraSetting> importedTypes)
        {
            var paramName = !string.IsNullOrEmpty(openApiParameter.Name) ? openApiParameter.Name : openApiParameter.OriginalName;

            // An explicit type name wins and is returned as is. A model or system type behind it
            // is only registered for import under that same name.
            if (!string.IsNullOrWhiteSpace(openApiParameter.GetTypeName()))
            {
                if (openApiParameter.GetModelType() != null)
                {
                    importedTypes.Add(new ExtraSetting(openApiParameter.GetTypeName(), openApiParameter.GetModelType()));
                }
                else if (openApiParameter.GetSystemType() != null)
                {
                    importedTypes.Add(new ExtraSetting(openApiParameter.GetTypeName(), openApiParameter.GetSystemType()));
                }
                return openApiParameter.GetTypeName();
            }

            // Each union member with a model or system type is imported under an alias built from
            // the parameter name and the member's position, such as "$paramidUnion0" for the first
            // member of parameter "id". Members with only a type name are used verbatim. Members
            // with none are left out, but the index still advances, so each alias keeps its
            // position.
            if (openApiParameter.Union != null && openApiParameter.Union.Any())
            {
                var unionTypes = new List<string>();
                var unionIndex = 0;
                foreach (var unionType in openApiParameter.Union)
                {
                    if (unionType.GetModelType() != null)
                    {
                        var localTypeName = $"$param{paramName}Union{unionIndex}";
                        importedTypes.Add(new ExtraSetting(localTypeName, unionType.GetModelType()));
                        unionTypes.Add(localTypeName);
                    }
                    else if (unionType.GetSystemType() != null)
                    {
                        var localTypeName = $"$param{paramName}Union{unionIndex}";
                        importedTypes.Add(new ExtraSetting(localTypeName, unionType.GetSystemType()));
                        unionTypes.Add(localTypeName);
                    }
                    else if (!string.IsNullOrWhiteSpace(unionType.GetTypeName()))
                    {
                        unionTypes.Add(unionType.GetTypeName());
                    }
                    unionIndex++;
                }
                return string.Join(" | ", unionTypes);
            }

            // Without a type name or a union, a model or system type is imported under the alias
            // "$param{Name}Type". Unlike the union case, this uses Name without falling back to
            // the original name.
            if (openApiParameter.GetModelType() != null)
            {
                BodyParameterHelper.EnsureTypeNameSet(openApiParameter);
                var name = openApiParameter.Name;
                var localTypeName = $"$param{name}Type";
                importedTypes.Add(new ExtraSetting(localTypeName, openApiParameter.GetModelType()));
                return localTypeName;
            }
            else if (openApiParameter.GetSystemType() != null)
            {
                BodyParameterHelper.EnsureTypeNameSet(openApiParameter);
                var name = openApiParameter.Name;
                var localTypeName = $"$param{name}Type";
                importedTypes.Add(new ExtraSetting(localTypeName, openApiParameter.GetSystemType()));
                return localTypeName;
            }

            // The TypeName property is the last fallback. A parameter with none of these types
            // stops generation with an exception.
            if (!string.IsNullOrWhiteSpace(openApiParameter.TypeName))
            {
                return openApiParameter.TypeName;
            }

            throw new InvalidOperationException($"Parameter '{openApiParameter.OriginalName}' has no Type, SystemType, or TypeName. This indicates a failure in the OpenAPI type resolution pipeline. All types must be properly resolved before reaching HTTP generation.");
        }
    }
}
