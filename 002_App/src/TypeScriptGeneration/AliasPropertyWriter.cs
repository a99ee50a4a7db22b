/*
 * Writes a model property whose resolved schema is an alias. IsAliasCandidate selects sections
 * with an Alias ResolvedType and a non-empty FullReference. WriteAliasSchema then looks that
 * FullReference up in aliasTypes and fills a "$aliasType" placeholder with either the alias's
 * metadata reference or its bare name. It also adds the FullReference to usedAliasTypes.
 */
using System;
using System.Collections.Generic;
using Abstractions;
using App.Documents;
using App.Reflection.Proxies;

namespace TypeScriptGeneration;

/// <summary>
/// Writes alias-typed properties of TypeScript models.
/// </summary>
internal class AliasPropertyWriter : IAliasSchemaWriter
{
    public bool IsAliasCandidate(Section section)
    {
        return section.ResolvedType != null && section.ResolvedType.Info == SchemaKind.Alias && !string.IsNullOrEmpty(section.ResolvedType.FullReference);
    }

    public void WriteAliasSchema(
        IParameterRuleBuilder builder,
        string propertyName,
        Section section,
        IDictionary<string, (string, IResolverSource)> aliasTypes,
        IDictionary<string, IMetadataBag> aliasTypeReferences,
        HashSet<string> usedAliasTypes)
    {
        // Rechecks the resolved type and reference that IsAliasCandidate tests, though not the
        // Alias kind, so a direct call without a reference throws instead of writing an untyped
        // property.
        if (section.ResolvedType == null || string.IsNullOrEmpty(section.ResolvedType.FullReference))
        {
            throw new InvalidOperationException("Alias property '" + propertyName + "' has no resolved type information.");
        }

        var aliasSchema = section.ResolvedType;
        if (aliasTypes.ContainsKey(aliasSchema.FullReference))
        {
            var aliasType = aliasTypes[aliasSchema.FullReference];
            // aliasTypeReferences is keyed by the generated alias name (Item1), not by
            // FullReference. A hit substitutes that metadata object; otherwise the name string
            // fills the placeholder.
            if (aliasTypeReferences.ContainsKey(aliasType.Item1))
            {
                var aliasReference = aliasTypeReferences[aliasType.Item1];
                if (section.IsNullable)
                {
                    TypeScriptTypeWriters.WriteCustomProperty(builder, propertyName, "$aliasType", true, expression => expression.SetPlaceholder("$aliasType", aliasReference), false);
                }
                else
                {
                    builder.AddTemplatedProperty(propertyName, "$aliasType", expression => expression.SetPlaceholder("$aliasType", aliasReference));
                }
            }
            else if (section.IsNullable)
            {
                TypeScriptTypeWriters.WriteCustomProperty(builder, propertyName, "$aliasType", true, expression => expression.SetPlaceholder("$aliasType", aliasType.Item1), false);
            }
            else
            {
                builder.AddTemplatedProperty(propertyName, "$aliasType", expression => expression.SetPlaceholder("$aliasType", aliasType.Item1));
            }
            usedAliasTypes.Add(aliasSchema.FullReference);
            return;
        }

        // Aliases missing from aliasTypes are written as literal text from the schema Name and are
        // not recorded in usedAliasTypes.
        var typeName = aliasSchema.Name ?? "unknown";
        if (section.IsNullable)
        {
            builder.AddNamedProperty(typeName + " | null", propertyName);
            return;
        }
        builder.AddNamedProperty(typeName, propertyName);
    }
}
