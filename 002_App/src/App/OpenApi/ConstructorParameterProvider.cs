/*
 * Returns the constructor parameters to describe for a type. Definition metadata takes priority: a
 * constructor marked not visible yields an empty array, and listed constructor parameters are
 * returned directly. Without such data, the options decide. TypeFilter is used if set, otherwise
 * whether a ConstructorSelector exists. The selector, or the first constructor reflection finds
 * with the flags, then supplies the parameters.
 */
using App.Contracts;
using App.Reflection.Proxies;
using System;
using System.Linq;
using System.Reflection;

namespace App.OpenApi
{
    class ConstructorParameterProvider : IParameterProvider
    {
        private const BindingFlags flags = BindingFlags.CreateInstance | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        private readonly ITypeInfoProvider typeInfoProvider;
        private readonly IEngineOptions options;
        public ConstructorParameterProvider(ITypeInfoProvider infoProvider, IEngineOptions engineOptions)
        {
            typeInfoProvider = infoProvider;
            options = engineOptions;
        }
        public ParameterInfo[] GetConstructorParameters(Type type)
        {
            var metadata = typeInfoProvider.ResolveDefinition(type);
            // Only an explicit false short-circuits here; null metadata or a null flag fall
            // through.
            if (metadata?.ConstructorIsVisible == false)
                return Array.Empty<ParameterInfo>();

            if (metadata != null && metadata.Constructor.Any())
            {
                return metadata.Constructor.Cast<ParameterInfo>().ToArray();
            }

            // For example, with null metadata, a null TypeFilter and a set ConstructorSelector,
            // this is true.
            var shouldConsiderAny = metadata?.ConstructorIsVisible ?? (options.TypeFilter != null ? options.TypeFilter(type) : options.ConstructorSelector != null);
            ParameterInfo[] parameters = null;
            if (shouldConsiderAny)
            {
                // Without a selector, the parameters come from whichever constructor reflection
                // lists first.
                var found = (options.ConstructorSelector != null ? options.ConstructorSelector(type) : type.GetConstructors(flags).FirstOrDefault())?.GetParameters();
                parameters = found;
            }

            // Callers get an empty array rather than null, so they can read Length directly.
            return parameters ?? Array.Empty<ParameterInfo>();
        }
    }
}
