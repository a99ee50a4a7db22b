using System;
using System.Collections.Generic;
using App.Documents;
using Microsoft.OpenApi.Models;

namespace App.OpenApi;

/// <summary>
/// Types are registered by full reference (FullReference), by short-name alias (Name), and by schema
/// content. Redirects send duplicate references on to the type that was registered first.
/// </summary>
internal class TypeRegistry : ISchemaRegistry {
    private readonly Dictionary<string, PathEntry> _typesByPath = new Dictionary<string, PathEntry>();
    /// <summary>
    /// The structural comparer lets a different schema instance with the same content find the type
    /// that already exists.
    /// </summary>
    private readonly Dictionary<OpenApiSchema, PathEntry> _typesBySchema = new Dictionary<OpenApiSchema, PathEntry>(new SchemaEqualityComparer());
    private readonly Dictionary<string, string> _pathRedirects = new Dictionary<string, string>();
    private readonly Dictionary<string, string> _aliases = new Dictionary<string, string>();  // maps short name to full reference

    public void Register(string path, PathEntry type) {
        Register(path, type, null);
    }

    public void Register(string path, PathEntry type, OpenApiSchema? schema) {
        if (string.IsNullOrEmpty(path))
            throw new ArgumentException("Path cannot be null or empty", nameof(path));

        if (type == null)
            throw new ArgumentNullException(nameof(type));

        if (string.IsNullOrEmpty(type.FullReference))
            throw new ArgumentException($"Type must have FullReference set. Type with path '{path}' has empty FullReference.", nameof(type));

        // CRITICAL: Check if schema mapping already exists first (for conditional schemas)
        // When metadata exists for a schema, both full reference AND schema instance should map to existing type
        if (schema != null && _typesBySchema.TryGetValue(schema, out var existingTypeBySchema)) {
            // Schema already has a type - don't create duplicate
            // Create a redirect so the new full reference resolves to the existing type
            if (type.FullReference != existingTypeBySchema.FullReference) {
                // The incoming type is dropped and its reference is redirected to the existing
                // one. A reference equal to the existing one gets no redirect, which would
                // otherwise point at itself.
                _pathRedirects[type.FullReference] = existingTypeBySchema.FullReference;
            }
            // Don't register - the existing type is already registered
            return;
        }

        // CRITICAL: Always use FullReference as the type name for consistency
        // NEVER substitute with path - extraction and emission must name a type alike
        // FullReference (e.g., "#/components/schemas/ApiResponse_1") is the stable, unique identifier
        var typeName = type.FullReference;

        // Register by the type's canonical name (usually FullReference)
        _typesByPath[typeName] = type;

        // IMPORTANT: Also register type names for simple reference paths
        // This allows lookups to find types by shorter reference formats (for collisions)
        // e.g., "WeatherForecast" -> registered under FullReference for "WeatherForecast_1"
        // Skip if path contains special characters like "/" since those would collide with canonical paths
        if (!string.IsNullOrEmpty(type.Name) &&
            !type.Name.StartsWith("#/") &&
            !type.Name.Contains("/") &&
            type.Name != typeName) {
            // Only map pure short names (no good reference paths)
            _aliases[type.Name] = typeName;
        }

        // Also register by schema if provided, so the type can be found by schema lookup alone
        // This is important for types without proper reference paths (synthetic types)
        if (schema != null) {
            // Registering the same content again is caught by the early return above, so this
            // assignment only ever adds a new key.
            _typesBySchema[schema] = type;
        }
    }

    public PathEntry Find(OpenApiSchema schema) {
        if (schema == null)
            throw new ArgumentNullException(nameof(schema));

        if (_typesBySchema.TryGetValue(schema, out var type)) {
            return type;
        }

        throw new KeyNotFoundException(
            $"Type for schema not found in registry. Schema type: '{schema.Type}', " +
            $"Has properties: {schema.Properties?.Count > 0}, " +
            $"Has oneOf: {schema.OneOf?.Count > 0}, " +
            $"Has reference: {schema.Reference != null}. " +
            "This indicates the schema was not registered during the discovery phase.");
    }

    public PathEntry Find(string path) {
        if (string.IsNullOrEmpty(path))
            throw new ArgumentException("Path cannot be null or empty", nameof(path));

        // Resolve any alias to the canonical type name
        if (_aliases.TryGetValue(path, out var aliasedPath)) {
            path = aliasedPath;
        }

        // Follow redirects to the canonical path
        var canonicalPath = Resolve(path);

        if (!_typesByPath.TryGetValue(canonicalPath, out var type)) {
            throw new KeyNotFoundException($"Type '{path}' (canonical: '{canonicalPath}') not found in registry. This indicates a Phase 1 discovery bug - the type should have been registered during extraction.");
        }

        return type;
    }

    /// <summary>
    /// A path with no redirect comes back unchanged. Each hop is recorded, so a cycle such as A→B→A
    /// throws instead of looping forever.
    /// </summary>
    public string Resolve(string path) {
        // Resolve to the canonical path by following redirect chains
        string currentPath = path;
        var visited = new HashSet<string>();

        while (_pathRedirects.TryGetValue(currentPath, out var redirectedPath)) {
            // Detect infinite loops
            if (visited.Contains(currentPath)) {
                throw new InvalidOperationException($"Circular redirect detected for path '{path}'");
            }

            visited.Add(currentPath);
            currentPath = redirectedPath;
        }

        return currentPath;
    }

    public Dictionary<string, PathEntry> All() {
        // Return a copy to prevent external modification
        return new Dictionary<string, PathEntry>(_typesByPath);
    }

    /// <summary>
    /// Gets all types as Dictionary&lt;string, object&gt; for compatibility with template system
    /// </summary>
    public Dictionary<string, object> ToDictionary() {
        var result = new Dictionary<string, object>();
        foreach (var kvp in _typesByPath) {
            result[kvp.Key] = kvp.Value;
        }
        return result;
    }

    /// <summary>
    /// Returns null when the name is unknown, because Find's exception is caught. Finding the
    /// schema means a linear scan comparing entries by reference, and the first match is returned.
    /// </summary>
    public OpenApiSchema? Lookup(string typeName) {
        try {
            var type = Find(typeName);
            // Find the schema that corresponds to this type
            foreach (var kvp in _typesBySchema) {
                if (kvp.Value == type) {
                    return kvp.Key;
                }
            }
        } catch {
            // Type not found
        }
        return null;
    }
}
