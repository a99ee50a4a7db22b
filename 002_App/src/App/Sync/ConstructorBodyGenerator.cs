using System;
using System.Linq;
using System.Reflection;
using System.Text;
using App.Contracts;
using App.Reflection.Proxies;

namespace App.Sync
{
    internal class ConstructorBodyGenerator : ITypeTitleProvider
    {
        private readonly IMemberLookup _memberLookup;
        private readonly IPropertyCollection _readOnlyResolver;
        private readonly ITypeCache _typeCache;
        private readonly IParameterProvider _parameterProvider;

        public ConstructorBodyGenerator(IMemberLookup memberLookup, IPropertyCollection readOnlyResolver, ITypeCache typeCache, IParameterProvider parameterProvider)
        {
            _memberLookup = memberLookup;
            _readOnlyResolver = readOnlyResolver;
            _typeCache = typeCache;
            _parameterProvider = parameterProvider;
        }

        /// <summary>
        /// Returns an empty string for a null type; otherwise one newline-terminated line per
        /// matched property, in parameter order. Several properties can map to the same parameter.
        /// </summary>
        public string GenerateAssignments(Type type)
        {
            if (type == null)
            {
                return string.Empty;
            }

            var constructorParameters = _parameterProvider.GetConstructorParameters(type);

            var lineBuilder = new StringBuilder();
            for (var index = 0; index < constructorParameters.Length; index++)
            {
                // The argument set for index i is the evidence linking properties to parameter i:
                // a property whose value on the target equals one of its arguments is assigned
                // from that parameter.
                var constructorParameterInfo = _memberLookup.CreateArgumentSet(type, index);

                var parameter = constructorParameters[index];
                // Properties the read-only resolver contains are skipped, so no assignment is
                // emitted for them.
                foreach (var property in constructorParameterInfo.Properties.Where(t => !_readOnlyResolver.Contains(t)))
                {
                    // Non-interface properties need a matching argument value; interface
                    // properties qualify only through IsUnresolvableInterface. For example, a
                    // string property Name holding an argument value with parameter "name" yields
                    // "this.name = name;".
                    if (!((!property.PropertyType.IsInterface && constructorParameterInfo.Arguments.Contains(property.GetValue(constructorParameterInfo.Target))) || IsUnresolvableInterface(property, type, constructorParameters)))
                    {
                        continue;
                    }

                    var line = "this." + GetLowerCase(property.Name) + " = " + parameter.Name + ";";

                    lineBuilder.AppendLine(line);
                }
            }

            return lineBuilder.ToString();
        }

        /// <summary>
        /// True only when the property type is an interface, exactly one property of that type is
        /// declared directly on the given type, exactly one constructor parameter has that type,
        /// and no concrete implementation is found.
        /// </summary>
        private static bool IsUnresolvableInterface(PropertyInfo property, Type type, ParameterInfo[] constructorParameters)
        {
            if (property.PropertyType.IsInterface)
            {
                var declaringType = property.DeclaringType;
                // Counting only properties whose DeclaringType is the given type leaves out
                // inherited ones declared elsewhere.
                var isSingleProperty = declaringType != null && declaringType.GetProperties().Count(prop => prop.PropertyType == property.PropertyType && prop.DeclaringType == type) == 1;
                if (isSingleProperty && constructorParameters.Count(t => t.ParameterType == property.PropertyType) == 1)
                {
                    return GetConcreteType(property.PropertyType) == null;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the first non-abstract, non-interface type assignable to the interface across
        /// all loaded assemblies; any exception while enumerating types yields null, which counts
        /// as unresolvable.
        /// </summary>
        private static Type GetConcreteType(Type interfaceType)
        {
            try
            {
                return AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(assembly => assembly.GetTypes())
                    .FirstOrDefault(type => !type.IsInterface && !type.IsAbstract && interfaceType.IsAssignableFrom(type));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Lowercases only the first character, so "UserName" becomes "userName"; the input must be
        /// non-empty, because Substring(0, 1) throws on "".
        /// </summary>
        private static string GetLowerCase(string str)
        {
            return str.Substring(0, 1).ToLower() + str.Substring(1);
        }
    }
}
