/*
 * Runs petstore.yaml, or a small inline document, with one option that the runner program passes
 * on, and checks the written service, base service and token files. The options cover the
 * operation filter, providedIn, the base URL token, inject(), the options-object threshold, JSDoc,
 * default error handling, strict validation, destination cleaning and the logger. Several tests
 * also assert the default output, so each option is shown to make the difference it is named for.
 */
namespace EvteNia.OpenApi.Angular.Tests;

/// <summary>
/// The options the program hands to the library, each set as Program.cs sets it.
/// </summary>
public class ProgramOptionTests
{
    private static readonly string Petstore = Generator.TestData("petstore.yaml");

    [Fact]
    public void IncludedTagsKeepTheirOperationsAndTheSchemasTheyReach()
    {
        var tags = new[] { "orders", "nope" };
        // The filter lowercases each ServiceTag and checks it against the list; "nope" matches no
        // tag and has no effect.
        var files = Generator.Run(Petstore, options => options.WithOpenApiOptions(openApi =>
            openApi.WithOperationFilter(op => tags.Contains(op.ServiceTag.ToLowerInvariant()))));

        // Only the orders service remains, with the models it reaches; pet.ts, new-pet.ts,
        // category.ts, the enum and the pets service are dropped.
        Assert.Equal(new[]
        {
            "models/cat.ts", "models/dog.ts", "models/items-item-withpet-id.ts", "models/order.ts",
            "services/base-api-service.ts", "services/injection-tokens.ts", "services/orders-service.ts", "union-types.ts",
        }, files.Keys.Order());
    }

    [Fact]
    public void ProvidedInNamesTheInjectionScope()
    {
        var files = Generator.Run(Petstore, options => options.WithAngularOptions(angular => angular.WithProvidedIn("Root")));

        Assert.Contains("@Injectable({ providedIn: 'root' })\nexport class PetsService", files["services/pets-service.ts"]);
        // "Root" is accepted and written as 'root', while "module" is refused with
        // InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => Generator.Run(Petstore, options => options.WithAngularOptions(angular => angular.WithProvidedIn("module"))));
    }

    [Fact]
    public void BaseUrlTokenNamesTheInjectionToken()
    {
        // The token name is used both where it is declared and in every @Inject.
        var files = Generator.Run(Petstore, options => options.WithAngularOptions(angular => angular.WithBaseUrlToken("API_URL")));

        Assert.Contains("export const API_URL = new InjectionToken<string>('API_URL');", files["services/injection-tokens.ts"]);
        Assert.Contains("@Inject(API_URL) baseUrl: string", files["services/base-api-service.ts"]);
        Assert.Contains("@Inject(API_URL) baseUrl: string", files["services/pets-service.ts"]);
    }

    [Fact]
    public void InjectFunctionReplacesConstructorInjection()
    {
        var files = Generator.Run(Petstore, options => options.WithAngularOptions(angular => angular.WithInjectFunction()));

        Assert.Contains("protected readonly http = inject(HttpClient);", files["services/base-api-service.ts"]);
        Assert.Contains("protected readonly baseUrl = inject(BASE_URL);", files["services/base-api-service.ts"]);
        // With inject(), the services need no constructor.
        Assert.DoesNotContain("constructor", files["services/pets-service.ts"]);
    }

    [Fact]
    public void OptionsThresholdGathersParametersIntoOneObject()
    {
        // A threshold of 2 moves methods with more than two parameters into one optional options
        // object.
        var files = Generator.Run(Petstore, options => options.WithAngularOptions(angular => angular.WithOptionsObjectThreshold(2)));

        var pets = files["services/pets-service.ts"];
        Assert.Contains("listPets(options?: { limit?: number; status?: PetStatus; xRequestId?: string; }): Observable<Array<Pet>> {", pets);
        // Query values are then read through options?., and the parameter object keeps its
        // undefined check.
        Assert.Contains("if (typeof options?.limit !== 'undefined') paramObj['limit'] = options.limit;", pets);
        // getPet has one parameter, under the threshold, so it stays positional.
        Assert.Contains("getPet(petId: number): Observable<Pet> {", pets);
    }

    [Fact]
    public void DocumentationWritesJsDocOnServicesAndMethods()
    {
        var files = Generator.Run(Petstore, options => options.WithAngularOptions(angular => angular.WithDocumentation()));

        var pets = files["services/pets-service.ts"];
        Assert.Contains(" * This service provides 4 method(s) for interacting with Pets endpoints.\n", pets);
        Assert.Contains(" - Parameter and header management\n */\n@Injectable()", pets);
        Assert.Contains("  * List all pets\n", pets);
        Assert.Contains("  * @param {number} limit (optional) Query parameter for limit\n", pets);
        // Without the option, the service file has no JSDoc at all.
        Assert.DoesNotContain("/**", Generator.Run(Petstore)["services/pets-service.ts"]);
    }

    [Fact]
    public void ErrorHandlingReturnsNullFor4xxAndThrowsFor5xx()
    {
        var files = Generator.Run(Petstore, options => options.WithAngularOptions(angular => angular.WithErrorHandling()));

        var baseService = files["services/base-api-service.ts"];
        Assert.Contains("): Observable<T | null> {", baseService);
        // With no status codes given, statuses below 500 give null and the rest are rethrown, so
        // results become T | null.
        Assert.Contains("return error.status < 500\n      ? of(null as T | null)\n      : throwError(() => error);", baseService);
        Assert.Contains("getPet(petId: number): Observable<Pet | null> {", files["services/pets-service.ts"]);
    }

    [Fact]
    public void StrictValidationStopsOnReaderErrors()
    {
        const string document = """
            openapi: 3.0.3
            info: { title: S, version: "1" }
            paths:
              /a:
                get:
                  tags: [A]
                  unknownField: 3
                  responses: { '200': { description: ok } }
            """;

        // By default the unknown field is tolerated and the service is still written.
        Assert.Contains("services/a-service.ts", Generator.Run(document).Keys);
        var error = Assert.Throws<InvalidOperationException>(() =>
            Generator.Run(document, options => options.WithOpenApiOptions(openApi => openApi.WithStrictValidation())));
        Assert.StartsWith("OpenAPI document parsing failed: unknownField is not a valid property", error.Message);
    }

    [Fact]
    public void CleanRemovesFilesThisGenerationDidNotWrite()
    {
        var output = Generator.NewFolder();
        File.WriteAllText(Path.Combine(output, "stale.ts"), "x");
        Generator.Run(Petstore, output: output);
        // Without cleaning, a file the generator did not write survives.
        Assert.True(File.Exists(Path.Combine(output, "stale.ts")));

        var files = Generator.Run(Petstore, options => options.WithFileManagement(fm => fm.CleanDestination()), output);

        Assert.DoesNotContain("stale.ts", files.Keys);
        Assert.Contains("models/pet.ts", files.Keys);
    }

    [Fact]
    public void VerboseLogLinesReachTheGivenLogger()
    {
        var lines = new List<string>();
        // The logger gets the start and success lines even without verbose logging.
        Generator.Run(Petstore, options => options.WithDiagnostics(d => d.WithLogger(lines.Add)));

        Assert.Contains(lines, line => line.Contains("Starting generation."));
        Assert.Contains(lines, line => line.Contains("Executed successfully."));
    }
}
