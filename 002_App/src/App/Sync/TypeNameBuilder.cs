/*
 * Converts a CLR type into a TypeScript type expression, unwrapping Nullable<T> first. Collections
 * and non-byte arrays become Array<...>, dictionaries become Record<...>, and their arguments are
 * converted recursively through ToTypeScriptName. Other generic types use the aliased name from
 * ITypeNamer followed by their converted arguments in angle brackets. Non-generic types use the
 * built-in mapping name when one exists, otherwise the aliased name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using App.Contracts;
using App.Reflection.Proxies;

namespace App.Sync
{
    internal class TypeNameBuilder : ITypeNameBuilder
    {
        private readonly ITypeNamer getTypeName;
        private readonly ITypeListProvider typeListProvider;

        public TypeNameBuilder(ITypeNamer getTypeName, 
            ITypeListProvider typeListProvider)
        {
            this.getTypeName = getTypeName;
            this.typeListProvider = typeListProvider;
        }

		public string ToTypeScriptName(Type type)
		{
			var builder = new StringBuilder();
			var actualType = Nullable.GetUnderlyingType(type);

            GenerateTypeScriptDefinition(actualType ?? type, builder);

            return builder.ToString();
        }

		private void GenerateTypeScriptDefinition(Type type, StringBuilder builder)
		{
			bool skipGeneric = false;
			// skipGeneric records that a container form already wrote the whole expression, so the
			// generic and alias handling below adds nothing more.
			if (App.Contracts.TypeExtensions.IsCollectionType(type))
            {
                skipGeneric = true;
                builder.Append("Array<");
				builder.Append(string.Join(", ", 
                    type.GetGenericArguments().Select(ToTypeScriptName)));
				builder.Append(">");
			}
			else if (type.IsArray && 
				type.GetElementType() != null &&
                type.GetElementType() != typeof(byte))
			{
				// byte[] is excluded here, so it falls through to the built-in mappings or the
				// alias rather than becoming Array<...>.
				var elementType = type.GetElementType();
                skipGeneric = true;
                builder.Append("Array<");
                builder.Append(ToTypeScriptName(elementType));
				builder.Append(">");
			}
			else if (IsDictionary(type) == true)
			{
                skipGeneric = true;
                var genericArguments = type.GenericTypeArguments.ToList();
				builder.Append("Record<");
				builder.Append(string.Join(", ",
					genericArguments.Select(ToTypeScriptName)));
				builder.Append(">");
			}

			if (type.IsGenericType &&
				skipGeneric == false)
			{
				var genericArguments = type.GenericTypeArguments.ToList();
				
				// A null alias writes nothing; e.g. Pair<string, Foo> with alias "Pair" becomes
				// "Pair<string, Foo>" when the arguments convert unchanged.
				builder.Append(getTypeName.GetAliasedTypeName(type) ?? "");
                if (genericArguments.Any())
				{
					builder.Append("<");
				}

				for (var i = 0; i < genericArguments.Count; i++)
				{
					var argument = genericArguments[i];
                    GenerateTypeScriptDefinition(argument, builder);

					if (i < genericArguments.Count - 1)
					{
						builder.Append(", ");
					}
				}
                // An open generic definition has no GenericTypeArguments, so only its alias is
                // written and no brackets follow.
                if (genericArguments.Any())
                {
                    builder.Append(">");
                    return;
                }
			}
			else
            {
                // Reached by non-generic types and by the container forms above; a non-generic
                // type with a built-in mapping is written with that mapping's name.
                if (BuiltInTypeMappings.GetMappings().Any(w => w.ClrType == type))
                {
                    var sometype = BuiltInTypeMappings.GetMappings().Single(w => w.ClrType == type);
					builder.Append(sometype.TypeScriptName);
					return;
				}
				// Container forms have already written their text, so no alias is appended for
				// them.
				if (skipGeneric == false)
				{
                    builder.Append(getTypeName.GetAliasedTypeName(type));
				}
            }
		}

		private bool IsDictionary(Type type)
		{
			return type.IsGenericType &&
				(type.GetGenericTypeDefinition() == typeof(Dictionary<,>) ||
				type.GetGenericTypeDefinition() == typeof(IDictionary<,>)
				);
		}
    }
}
