using System;
using j;
using k;
using EvteNia.OpenApi.Models;
using EvteNia.OpenApi.Options.Fluent;
using EvteNia.TypeScript.Angular.Shared.Options;
using EvteNia.TypeScript.Angular.Shared.Options.Fluent;
using EvteNia.TypeScript.Angular.Shared.Options.Fluent.Contexts;
using EvteNia.TypeScript.Options.Fluent;

namespace EvteNia.TypeScript.OpenApi.Angular.Options.Fluent;

/// <summary>
/// Composite fluent builder for OpenAPI to Angular generation. Provides IntelliSense-friendly configuration
/// that groups Angular options, TypeScript options, and OpenAPI options under dedicated sections.
/// </summary>
internal class OpenApiAngularFluentOptions :
    IOpenApiAngularFluentOptions
{
    private readonly IOptions _baseOptions;
    private readonly AngularGeneratorOptions _angularOptions;
    private readonly OpenApiSettings _openApiOptions;

    /// <summary>
    /// Initializes a new instance of the <see cref="OpenApiAngularFluentOptions"/> class.
    /// </summary>
    /// <param name="baseOptions">The base options.</param>
    /// <param name="angularOptions">The angular options.</param>
    public OpenApiAngularFluentOptions(IOptions baseOptions, AngularGeneratorOptions angularOptions)
        : this(baseOptions, angularOptions, new OpenApiSettings())
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OpenApiAngularFluentOptions"/> class with explicit OpenAPI options.
    /// </summary>
    /// <param name="baseOptions">The base options.</param>
    /// <param name="angularOptions">The angular options.</param>
    /// <param name="openApiOptions">The OpenAPI options.</param>
    public OpenApiAngularFluentOptions(IOptions baseOptions, AngularGeneratorOptions angularOptions, OpenApiSettings openApiOptions)
    {
        // All three option objects are required; every fluent method mutates them in place and
        // returns this for chaining.
        _baseOptions = baseOptions ?? throw new ArgumentNullException(nameof(baseOptions));
        _angularOptions = angularOptions ?? throw new ArgumentNullException(nameof(angularOptions));
        _openApiOptions = openApiOptions ?? throw new ArgumentNullException(nameof(openApiOptions));
    }

    /// <summary>
    /// Gets the Angular options.
    /// </summary>
    public AngularGeneratorOptions AngularOptions => _angularOptions;

    /// <summary>
    /// Gets the base TypeScript options.
    /// </summary>
    public IOptions BaseOptions => _baseOptions;

    /// <summary>
    /// Gets the OpenAPI options.
    /// </summary>
    public OpenApiSettings OpenApiOptions => _openApiOptions;

    // Angular context
    public IOpenApiAngularFluentOptions WithAngularOptions(Action<IAngularOptionsBuilder> configure)
    {
        if (configure == null)
        {
            throw new ArgumentNullException(nameof(configure));
        }

        // The builder writes straight into the shared Angular options instance, so changes are
        // visible through AngularOptions after configure returns.
        var angular = new AngularOptionsBuilder(_angularOptions);
        configure(angular);
        return this;
    }
    /// <summary>
    /// Explicit implementation lets callers holding the shared Angular context type use this
    /// builder while keeping the OpenAPI-specific return type on the public method.
    /// </summary>
    IAngularFluentOptions IAngularContext<IAngularFluentOptions>.WithAngularOptions(Action<IAngularOptionsBuilder> configure) => WithAngularOptions(configure);

    // Base TypeScript contexts
    public IOpenApiAngularFluentOptions WithDiagnostics(Action<IDiagnosticsBuilder> configure)
    {
        // Diagnostics settings live on the base options object; this class keeps no copy, so later
        // reads go through BaseOptions.
        _baseOptions.WithDiagnostics(configure);
        return this;
    }

    public IOpenApiAngularFluentOptions WithFileManagement(Action<IFileManagementBuilder> configure)
    {
        _baseOptions.WithFileManagement(configure);
        return this;
    }

    public IOpenApiAngularFluentOptions WithNaming(Action<INamingBuilder> configure)
    {
        _baseOptions.WithNaming(configure);
        return this;
    }

    // OpenAPI context
    public IOpenApiAngularFluentOptions WithOpenApiStrictValidation()
    {
        // Strict validation can only be switched on here; nothing in this builder turns it back
        // off.
        _openApiOptions.WithStrictValidation(true);
        return this;
    }

    public IOpenApiAngularFluentOptions WithOperationFilter(Func<IOperationContext, bool> filter)
    {
        // The filter is passed on unchecked, so a null filter reaches OpenApiSettings as is.
        _openApiOptions.WithOperationFilter(filter);
        return this;
    }
}
