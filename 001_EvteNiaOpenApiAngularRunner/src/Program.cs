/*
 * Runs Angular code generation from the command line, taking an OpenAPI specification path or URL
 * and an output directory. Each option is declared with System.CommandLine and registered on one
 * root command. When parsing succeeds, the action reads every value and checks the --type-mapping
 * entries through TypeMappingRegistry. It also resolves the rule that lazy resources imply HTTP
 * resources. It then configures OpenApiAngularGeneration in a single Setup callback, where each
 * flag that is set or value that is non-empty becomes one fluent builder call, and finally calls
 * Execute. A bad type mapping or any exception thrown during setup or generation ends the process
 * with exit code 1.
 */
using System.CommandLine;
using EvteNia.TypeScript.Angular.Shared.Options.Fluent.Capabilities;
using EvteNia.TypeScript.OpenApi.Angular;

namespace EvteNia.OpenApi.Angular.Runner;

internal class Program
{
    /// <summary>
    /// Returns the exit code produced by Invoke, and all real work happens inside the action set on
    /// the root command.
    /// </summary>
    private static int Main(string[] args)
    {
        // Define CLI options
        var inputArg = new Argument<string>("input")
        {
            Description = "OpenAPI specification file path or URL"
        };

        // Input and output are positional arguments in that order, so the action can read them
        // with the null-forgiving operator.
        var outputArg = new Argument<string>("output")
        {
            Description = "Output directory for generated code"
        };

        var includeTagsOption = new Option<string>("--include-tags")
        {
            Description = "Only generate operations with these tags (comma-separated)"
        };

        var providedInOption = new Option<string>("--provided-in")
        {
            Description = "Angular injection scope (root, any, platform)"
        };

        var baseUrlTokenOption = new Option<string>("--base-url-token")
        {
            Description = "Injection token name for base URL [default: BASE_URL]"
        };

        // This is nullable so that leaving the option out gives null and keeps the generator's own
        // default; any number given, including 0, is passed on unchanged.
        var optionsThresholdOption = new Option<int?>("--options-threshold")
        {
            Description = "Parameter count for options object [default: 4]"
        };

        // Every boolean flag below defaults to false through its factory, and writing the flag on
        // the command line turns it on.
        var documentationOption = new Option<bool>("--documentation")
        {
            Description = "Generate JSDoc comments",
            DefaultValueFactory = _ => false
        };

        var injectFunctionOption = new Option<bool>("--inject-function")
        {
            Description = "Use inject() instead of constructor injection",
            DefaultValueFactory = _ => false
        };

        var serviceDecoratorOption = new Option<string>("--service-decorator")
        {
            Description = "Emit Angular 22 @Service() decorator instead of @Injectable (auto-enables inject()). Scope: auto-provided | component-scoped"
        };
        // Any other value makes parsing fail, so the action never runs; leaving the option out
        // gives null, and neither decorator branch is taken later.
        serviceDecoratorOption.AcceptOnlyFromAmong("auto-provided", "component-scoped");

        var httpResourceOption = new Option<bool>("--http-resource")
        {
            Description = "Use httpResource with Signals for HTTP calls",
            DefaultValueFactory = _ => false
        };

        var lazyResourceOption = new Option<bool>("--lazy-resource")
        {
            Description = "Add trigger signal for lazy loading (implies --http-resource)",
            DefaultValueFactory = _ => false
        };

        var observeResponseOption = new Option<bool>("--observe-response")
        {
            Description = "Return Angular HttpResponse<T> so callers can access status and headers",
            DefaultValueFactory = _ => false
        };

        var errorHandlingOption = new Option<bool>("--error-handling")
        {
            Description = "Enable smart error handling",
            DefaultValueFactory = _ => false
        };

        var strictValidationOption = new Option<bool>("--strict-validation")
        {
            Description = "Enable strict OpenAPI validation",
            DefaultValueFactory = _ => false
        };

        var dateTransformationOption = new Option<bool>("--date-transformation")
        {
            Description = "Convert date strings in responses to Date objects",
            DefaultValueFactory = _ => false
        };

        var interceptorsOption = new Option<bool>("--interceptors")
        {
            Description = "Generate Angular interceptors for cross-cutting concerns",
            DefaultValueFactory = _ => false
        };

        var typesBarrelOption = new Option<bool>("--types-barrel")
        {
            Description = "Emit an index.ts barrel per folder plus a root index.ts re-exporting everything",
            DefaultValueFactory = _ => false
        };

        var cleanOption = new Option<bool>("--clean")
        {
            Description = "Clean output directory (remove files not in generation)",
            DefaultValueFactory = _ => false
        };

        var verboseOption = new Option<bool>("--verbose")
        {
            Description = "Enable verbose logging",
            DefaultValueFactory = _ => false
        };

        // This option can be repeated, and each value must pass TypeMappingRegistry.TryParse
        // before generation starts.
        var typeMappingOption = new Option<string[]>("--type-mapping")
        {
            Description = "Override TS type for an OpenAPI format. Repeatable. Allowed: int64=bigint, decimal=string, date-time=string, date=string"
        };

        // Build root command
        var rootCommand = new RootCommand("Generate Angular code from OpenAPI specifications")
        {
            inputArg, outputArg, includeTagsOption, providedInOption,
            baseUrlTokenOption, optionsThresholdOption, documentationOption,
            injectFunctionOption, serviceDecoratorOption, httpResourceOption, lazyResourceOption, observeResponseOption, errorHandlingOption, strictValidationOption,
            dateTransformationOption, interceptorsOption, typesBarrelOption, cleanOption, verboseOption,
            typeMappingOption
        };

        // Runs only when parsing succeeds; unknown options, missing arguments or a disallowed
        // decorator scope are reported by Invoke instead.
        rootCommand.SetAction(parseResult =>
        {
            var input = parseResult.GetValue(inputArg)!;
            var output = parseResult.GetValue(outputArg)!;
            var includeTags = parseResult.GetValue(includeTagsOption);
            var providedIn = parseResult.GetValue(providedInOption);
            var baseUrlToken = parseResult.GetValue(baseUrlTokenOption);
            var optionsThreshold = parseResult.GetValue(optionsThresholdOption);
            var documentation = parseResult.GetValue(documentationOption);
            var injectFunction = parseResult.GetValue(injectFunctionOption);
            var serviceDecorator = parseResult.GetValue(serviceDecoratorOption);
            var httpResource = parseResult.GetValue(httpResourceOption);
            var lazyResource = parseResult.GetValue(lazyResourceOption);
            var observeResponse = parseResult.GetValue(observeResponseOption);
            var errorHandling = parseResult.GetValue(errorHandlingOption);
            var strictValidation = parseResult.GetValue(strictValidationOption);
            var dateTransformation = parseResult.GetValue(dateTransformationOption);
            var interceptors = parseResult.GetValue(interceptorsOption);
            var typesBarrel = parseResult.GetValue(typesBarrelOption);
            var clean = parseResult.GetValue(cleanOption);
            var verbose = parseResult.GetValue(verboseOption);
            // GetValue can return null when the option is absent, so an empty array lets the loop
            // below run zero times.
            var typeMappings = parseResult.GetValue(typeMappingOption) ?? [];
            var parsedTypeMappings = new List<(string OpenApiType, string Format, Type ClrType)>();
            foreach (var entry in typeMappings)
            {
                // For example, "int64=bigint" resolves to ("integer", "int64", typeof(long)),
                // while "decimal=number" fails because the only target accepted for decimal is
                // "string"; slug and target are both compared case-insensitively.
                if (!TypeMappingRegistry.TryParse(entry, out var oaType, out var fmt, out var clrType, out var err))
                {
                    Console.Error.WriteLine($"Error: {err}");
                    // Exits the process straight away, before the try block and the generator, so
                    // an invalid entry means no files are written.
                    Environment.Exit(1);
                }
                parsedTypeMappings.Add((oaType, fmt, clrType));
            }

            // --lazy-resource implies --http-resource
            if (lazyResource && !httpResource)
            {
                // Forcing httpResource changes only the verbose listing and the state seen later;
                // the Angular configuration checks lazyResource first anyway.
                Console.WriteLine("Note: --lazy-resource implies --http-resource, enabling it automatically.");
                httpResource = true;
            }

            try
            {
                // Show options if verbose
                if (verbose)
                {
                    // Unset string and numeric options are printed as placeholders such as "(all)"
                    // or "(default)", because null means the generator keeps its default.
                    Console.WriteLine($"Input: {input}");
                    Console.WriteLine($"Output: {output}");
                    Console.WriteLine($"Options:");
                    Console.WriteLine($"  Include tags: {includeTags ?? "(all)"}");
                    Console.WriteLine($"  Provided in: {providedIn ?? "(default)"}");
                    Console.WriteLine($"  Base URL token: {baseUrlToken ?? "(default)"}");
                    Console.WriteLine($"  Options threshold: {optionsThreshold?.ToString() ?? "(default)"}");
                    Console.WriteLine($"  Documentation: {documentation}");
                    Console.WriteLine($"  Inject function: {injectFunction}");
                    Console.WriteLine($"  Service decorator: {serviceDecorator ?? "(default @Injectable)"}");
                    Console.WriteLine($"  HTTP resource: {httpResource}");
                    Console.WriteLine($"  Lazy resource: {lazyResource}");
                    Console.WriteLine($"  Observe response: {observeResponse}");
                    Console.WriteLine($"  Error handling: {errorHandling}");
                    Console.WriteLine($"  Strict validation: {strictValidation}");
                    Console.WriteLine($"  Date transformation: {dateTransformation}");
                    Console.WriteLine($"  Interceptors: {interceptors}");
                    Console.WriteLine($"  Types barrel: {typesBarrel}");
                    Console.WriteLine($"  Clean: {clean}");
                }

                // Build generator with fluent API
                OpenApiAngularGeneration
                    .Setup(input, output, options =>
                    {
                        // Configure OpenAPI with filters
                        options.WithOpenApiOptions(openApi =>
                        {
                            if (!string.IsNullOrEmpty(includeTags))
                            {
                                // Splitting " Pets, users ,," gives ["pets", "users"], because
                                // blank entries are dropped and the rest are trimmed and
                                // lower-cased.
                                var tags = includeTags!.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                                    .Select(t => t.ToLowerInvariant())
                                    .ToArray();
                                // Each operation's ServiceTag is lower-cased too, so the match
                                // ignores case; a tag list that is empty after splitting matches
                                // no operation.
                                openApi.WithOperationFilter(op => tags.Contains(op.ServiceTag.ToLowerInvariant()));
                            }

                            if (strictValidation)
                            {
                                openApi.WithStrictValidation();
                            }

                            // Mappings are applied in the order they appeared on the command line.
                            foreach (var (oaType, fmt, clrType) in parsedTypeMappings)
                            {
                                openApi.WithTypeMapping(oaType, fmt, clrType);
                            }
                        });

                        // Configure Angular options
                        options.WithAngularOptions(angular =>
                        {
                            if (!string.IsNullOrEmpty(providedIn))
                                angular.WithProvidedIn(providedIn);

                            if (!string.IsNullOrEmpty(baseUrlToken))
                                angular.WithBaseUrlToken(baseUrlToken);

                            if (injectFunction)
                                angular.WithInjectFunction();

                            // The lazy variant is checked first, so only one WithHttpResources
                            // call is made, and it carries the trigger.
                            if (lazyResource)
                            {
                                angular.WithHttpResources(r => r.WithTrigger());
                            }
                            else if (httpResource)
                            {
                                angular.WithHttpResources();
                            }

                            if (observeResponse)
                                angular.WithObserveResponse();

                            if (documentation)
                                angular.WithDocumentation();

                            if (errorHandling)
                                angular.WithErrorHandling();

                            // Calls the threshold method only when a value was given; otherwise
                            // the builder's default applies.
                            if (optionsThreshold.HasValue)
                                angular.WithOptionsObjectThreshold(optionsThreshold.Value);

                            if (dateTransformation)
                                angular.WithResponseDateTransformation();

                            if (interceptors)
                                angular.WithInterceptors();

                            // Maps the two values the parser accepts onto the decorator builder:
                            // "component-scoped" configures ComponentScoped, "auto-provided" uses
                            // the builder with no argument, and null adds nothing.
                            if (serviceDecorator == "component-scoped")
                                angular.WithServiceDecorator(x => x.ComponentScoped());
                            else if (serviceDecorator == "auto-provided")
                                angular.WithServiceDecorator();
                        });

                        if (typesBarrel)
                        {
                            options.WithTypeScriptOptions(ts => ts.WithTypesBarrel());
                        }

                        // Configure file management
                        if (clean)
                        {
                            options.WithFileManagement(fm => fm.CleanDestination());
                        }

                        // Configure diagnostics
                        if (verbose)
                        {
                            // Sends the generator's diagnostic messages to standard output, next
                            // to the option listing above.
                            options.WithDiagnostics(d => d.WithLogger(Console.WriteLine));
                        }
                    })
                    .Execute();
            }
            catch (Exception ex)
            {
                // Catches any exception from setup or Execute, prints its message, adds the stack
                // trace only in verbose mode, and then exits with 1.
                Console.Error.WriteLine($"Error: {ex.Message}");
                if (verbose)
                {
                    Console.Error.WriteLine(ex.StackTrace);
                }
                Environment.Exit(1);
            }
        });

        // Parses the arguments and runs the action, returning 0 when the action finishes without
        // calling Environment.Exit.
        return rootCommand.Parse(args).Invoke();
    }
}
