/*
 * Builds a descriptor for a type's generated TypeScript constructor. Four collaborators supply the
 * parameter list, the parameter signature text and extra body lines, and this method joins them
 * into one constructor string. The shared property collection is cleared first and returned at the
 * end, so whatever the collaborators add to it during this call becomes the descriptor's
 * Properties.
 */
using App.Contracts;
using App.Reflection.Proxies;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace App.OpenApi;

/// <summary>
/// Implementation of IKindResolver that analyzes .NET types to extract constructor parameters and properties.
/// </summary>
internal class ConstructorDescriptorBuilder(IPropertyCollection allProperties, ISignatureSource constructorBuilder, ISignatureResolver propertiesBuilder, ITypeTitleProvider extraContentBuilder,
    IParameterProvider parameterRetriever) : IKindResolver
{
    private readonly IPropertyCollection allProperties = allProperties;
    private readonly ISignatureSource constructorBuilder = constructorBuilder;
    private readonly ISignatureResolver propertiesBuilder = propertiesBuilder;
    private readonly ITypeTitleProvider extraContentBuilder = extraContentBuilder;
    private readonly IParameterProvider parameterRetriever = parameterRetriever;

    public ConstructorDescriptor BuildConstructor(Type type)
    {
        // Clearing here keeps a previous type's properties out of this result. With
        // PropertyCollector the descriptor receives the live list, so the next call empties it
        // too.
        allProperties.Clear();
        // WrappedType is unwrapped so every collaborator sees the inner type.
        var typeToAnalyze = type is WrappedType tsType ? tsType.Inner : type;

        var parameters = parameterRetriever.GetConstructorParameters(typeToAnalyze);
        var additionalContent = new ElementMetadata();
        additionalContent.ImportedModelsOrConstructors = new List<Type>();

        // Interfaces and types without constructor parameters get no constructor, and the method
        // returns null for them.
        if (parameters.Any() && !typeToAnalyze.IsInterface)
        {
            var results = new StringBuilder();

            var constructorInfo = constructorBuilder.DescribeParameters(typeToAnalyze);
            results.Append(constructorInfo.Item1);
            // Parameter types are added first, so entry i of ImportedModelsOrConstructors is the
            // type behind placeholder {i} in the parameter text.
            additionalContent.ImportedModelsOrConstructors.AddRange(constructorInfo.Item2);

            var propertiesInfo = propertiesBuilder.BuildSuperCall(typeToAnalyze);
            var extraContent = extraContentBuilder.GenerateAssignments(typeToAnalyze);

            var constructorToAppend = propertiesInfo.Item1;
            additionalContent.ImportedModelsOrConstructors.AddRange(propertiesInfo.Item2);

            var constructorToAppendAsMultiLine = !string.IsNullOrEmpty(constructorToAppend)
                ? "\n\r  " + constructorToAppend + "\n"
                : string.Empty;
            var extraContentToAppendAsMultiLine = !string.IsNullOrEmpty(extraContent)
                ? "\n\r  " + extraContent + "\n"
                : string.Empty;

            // The braces in the plain string parts are doubled and stay literal. For example,
            // parameter text "id : {0}" with no extra lines gives "constructor(id : {0}) {{ }}".
            var constructorCode =
                $"constructor({results})" + " {{" + constructorToAppendAsMultiLine + extraContentToAppendAsMultiLine + " }}";
            additionalContent.Code = constructorCode;

            return new ConstructorDescriptor()
            {
                Parameters = parameters,
                Signature = additionalContent,
                Properties = allProperties.Properties
            };
        }

        return null;
    }
}
