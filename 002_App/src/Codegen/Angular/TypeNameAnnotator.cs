/*
 * Gives operation parameters placeholder type names and registers parameter and response types on
 * an ExpressionWriter under keys. A parameter with a type name or CLR type gets "$param", its
 * variable name and "Type". Responses use "$returnType", or "$returnUnion" plus an index for each
 * union member. CollectOperationTypes assigns each parameter's name before registering that
 * parameter, then registers the response types.
 */
using System.Linq;
using Abstractions;
using App.Reflection.Proxies;
using Codegen.Core;

// ReSharper disable once CheckNamespace
namespace Codegen.Angular
{
    internal class TypeNameAnnotator : ICommentWriter
    {
        public string? GetParameterTypeName(IParameter parameter)
        {
            if (parameter.GetTypeName() != null || parameter.GetClrType() != null)
            {
                // Names are prettified first so the placeholder uses the final variable name; a
                // variable named petId gives "$parampetIdType".
                BodyParameterHelper.PrettyName(parameter);
                var name = parameter.VariableName;
                return "$param" + name + "Type";
            }

            return null;
        }
        public string? GetReturnTypeName(IOperationReturn response)
        {
            // A schema alone does not count here, so a response with only a schema gives null.
            if (response.GetTypeName() != null || response.GetClrType() != null)
            {
                return "$returnType";
            }

            return null;
        }
        public void AssignParameterTypes(IOperation operation)
        {
            foreach (var param in operation.GetParameters())
            {
                // Every parameter's type name is overwritten, and it is set to null when the
                // parameter has neither a type name nor a CLR type.
                param.SetTypeName(GetParameterTypeName(param));
            }
        }
        /// <summary>
        /// Process parameter types and register them, together with the return types, on the writer
        /// </summary>
        public void CollectOperationTypes(IOperation operation,
            ExpressionWriter importsManager)
        {
            foreach (var param in operation.GetParameters())
            {
                param.SetTypeName(GetParameterTypeName(param));
                // This runs after SetTypeName, so the type name it registers is the one just
                // assigned.
                CollectParameterType(param, importsManager);
            }

            CollectReturnTypes(operation.GetResponse(), importsManager);
        }

        private void CollectParameterType(IParameter param, ExpressionWriter importsManager)
        {
            // Parameters without a type key register nothing, even when they have a type.
            if (string.IsNullOrEmpty(param.GetTypeKey()))
            {
                return;
            }

            if (param.GetTypeName() != null)
            {
                importsManager.Add(param.GetTypeKey(), param.GetTypeName());
            }
            else if (param.GetClrType() != null)
            {
                importsManager.Add(param.GetTypeKey(), param.GetClrType());
            }
        }

        private void CollectReturnTypes(IOperationReturn response, ExpressionWriter importsManager)
        {
            if (response == null)
            {
                return;
            }

            // Response model types
            if (response.OriginalUnionTypes != null && response.OriginalUnionTypes.Any())
            {
                // For union types, add individual types
                int unionIndex = 0;
                foreach (var type in response.OriginalUnionTypes)
                {
                    // Each member registers its reference if present, else its type name, else its
                    // CLR type.
                    if (type.GetReference() != null)
                    {
                        importsManager.Add($"$returnUnion{unionIndex}", type.GetReference());
                        // The index grows only when a member is registered, so the keys stay
                        // contiguous: members with a reference, with nothing, and with a type name
                        // give $returnUnion0 and $returnUnion1.
                        unionIndex++;
                    }
                    else if (type.GetTypeName() != null)
                    {
                        importsManager.Add($"$returnUnion{unionIndex}", type.GetTypeName());
                        unionIndex++;
                    }
                    else if (type.GetClrType() != null)
                    {
                        importsManager.Add($"$returnUnion{unionIndex}", type.GetClrType());
                        unionIndex++;
                    }
                }
                // A response with union members never registers $returnType.
                return;
            }

            // A schema takes precedence over a type name, and a type name over a CLR type.
            if (response.GetSchema() != null)
            {
                importsManager.Add("$returnType", response.GetSchema());
            }
            else if (response.GetTypeName() != null)
            {
                importsManager.Add("$returnType", response.GetTypeName());
            }
            else if (response.GetClrType() != null)
            {
                importsManager.Add("$returnType", response.GetClrType());
            }
        }
    }
}
