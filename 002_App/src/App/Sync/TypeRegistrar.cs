/*
 * Registers each type once, unwrapping Nullable<T> to T, and then runs three ordered rule passes
 * over one shared NamingContext seeded with the type's name, its namespace (or "") and its
 * kebab-cased name as file name. Name rules run first and also update FileName, so the later
 * file-name rules see and may overwrite that value. Path rules run in between. Each pass writes to
 * the type metadata only when its rule list is non-empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Contracts;
using App.OpenApi;
using App.Reflection.Proxies;
using EvteNia.TypeScript.Options.Fluent;

namespace App.Sync
{
    internal class TypeRegistrar : ITypeRegistrar
    {
        private readonly IEngineOptions _settings;
        private readonly IStringTransform _valueToFileNameConverter;
        private readonly HashSet<Type> _types = new HashSet<Type>();

        public TypeRegistrar(IEngineOptions configuration, IStringTransform valueToFileNameConverter)
        {
            _settings = configuration ?? throw new ArgumentNullException(nameof(configuration));
            _valueToFileNameConverter = valueToFileNameConverter ?? throw new ArgumentNullException(nameof(valueToFileNameConverter));
        }

        public void Register(Type type, TypeMetadata typeConfiguration)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            if (typeConfiguration == null)
            {
                throw new ArgumentNullException(nameof(typeConfiguration));
            }

            // The equivalence check uses the type as passed, before Nullable<T> unwrapping, while
            // the set stores the unwrapped type.
            if (_types.Any(t => App.Reflection.Proxies.TypeExtensions.IsEquivalentTo(t, type)))
            {
                return;
            }

            if (App.Contracts.TypeExtensions.IsNullableType(type))
            {
                type = type.GetGenericArguments().Single();
            }

            _types.Add(type);

            var context = new NamingContext { TypeName = type.Name, Path = type.Namespace ?? string.Empty, FileName = _valueToFileNameConverter.ToKebabCase(type.Name) };

            this.Configure(typeConfiguration, context);
            ConfigurePath(typeConfiguration, context);
            ConfigureFileName(typeConfiguration, context);
        }

        private void Configure(TypeMetadata typeConfiguration, NamingContext context)
        {
            // Each rule sees the results of earlier rules, and the last non-empty result wins; for
            // example, rules returning "" and then "UserDto" set TypeName to "UserDto" and
            // FileName to its kebab-cased form.
            if (_settings.NameRules.Any())
            {
                foreach (var configure in _settings.NameRules)
                {
                    var typeName = configure(context);
                    if (!string.IsNullOrEmpty(typeName))
                    {
                        context.TypeName = typeName;
                        context.FileName = _valueToFileNameConverter.ToKebabCase(typeName);
                    }
                }

                // The metadata is renamed only when the final name differs from the container's
                // current name.
                if (context.TypeName != typeConfiguration.GetContainer().Name)
                {
                    typeConfiguration.ChangeName(context.TypeName);
                }
            }
        }

        private void ConfigurePath(TypeMetadata typeConfiguration, NamingContext context)
        {
            if (_settings.TypeNameRules.Any())
            {
                // A parent path, when present, replaces the namespace as the starting path for the
                // rules.
                if (typeConfiguration.HasParentPath())
                {
                    context.Path = typeConfiguration.GetParentPath();
                }

                foreach (var configure in _settings.TypeNameRules)
                {
                    var path = configure(context);
                    // Only a null result is ignored, so a rule may set an empty path.
                    if (path != null)
                    {
                        context.Path = path;
                    }
                }

                // A null container namespace compares as "", matching the seed used in Register.
                if (context.Path != (typeConfiguration.GetContainer().Namespace ?? string.Empty))
                {
                    typeConfiguration.ChangePath(context.Path);
                }
            }
        }

        private void ConfigureFileName(TypeMetadata typeConfiguration, NamingContext context)
        {
            // Enums are skipped entirely, and when no file-name rule exists, the file name
            // computed earlier is never applied.
            if (!typeConfiguration.IsEnum() && _settings.MemberNameRules.Any())
            {
                foreach (var configure in _settings.MemberNameRules)
                {
                    var fileName = configure(context);
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        context.FileName = fileName;
                    }
                }

                if (!string.IsNullOrEmpty(context.FileName))
                {
                    typeConfiguration.ChangeFileName(context.FileName);
                }
            }
        }
    }
}
