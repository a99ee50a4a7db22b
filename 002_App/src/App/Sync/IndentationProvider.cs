/*
 * Chooses an indentation string for a type: four spaces when it has neither constructor parameters
 * nor metadata elements, two spaces otherwise.
 */
using System;
using System.Linq;
using App.Contracts;
using App.Reflection.Proxies;

namespace App.Sync
{
    internal class IndentationProvider : ITypeNameProvider
    {
        private readonly IParameterProvider _parameterProvider;
        private readonly ITypeInfoProvider _typeInfoProvider;

        public IndentationProvider(IParameterProvider parameterProvider, ITypeInfoProvider typeInfoProvider)
        {
            _parameterProvider = parameterProvider;
            _typeInfoProvider = typeInfoProvider;
        }

        public string GetIndentation(Type type)
        {
            // WrappedType proxies are unwrapped so both checks run on Inner. Null metadata or null
            // or empty Elements count as no elements. A single constructor parameter or element is
            // enough for the two-space result.
            var proxyType = type as WrappedType;
            var realType = proxyType == null ? type : proxyType.Inner;
            
            var typeMetadata = _typeInfoProvider.ResolveDefinition(realType);

            if (_parameterProvider.GetConstructorParameters(realType).Length == 0
                && (typeMetadata == null || !(typeMetadata.Elements?.Any() ?? false)))
            {
                return "    ";
            }

            return "  ";
        }
    }
}
