/*
 * Covers the service-method options, one test per option, each run against the petstore spec.
 * Every test builds a generator configuration through the fluent option builders and calls
 * Generator.Run, which returns the generated files keyed by relative path. The tests then check
 * that the generated TypeScript contains exact substrings, so whitespace and newlines in the
 * expected text matter. One test also checks the case where an option should change nothing.
 */
namespace EvteNia.OpenApi.Angular.Tests;

/// <summary>
/// The options that change how a service method is written, each set as Program.cs sets it.
/// </summary>
public class ServiceMethodOptionTests
{
    /// <summary>
    /// Loaded once and shared by every test in the class; the spec text is only read, never
    /// changed.
    /// </summary>
    private static readonly string Petstore = Generator.TestData("petstore.yaml");

    [Fact]
    public void HttpResourceWritesReadOperationsAsResourcesOverSignals()
    {
        // Only read operations become resources: the same output still holds createPet as an
        // Observable method, as the last assertion checks.
        var pets = Generator.Run(Petstore, options => options.WithAngularOptions(angular => angular.WithHttpResources()))["services/pets-service.ts"];

        Assert.Contains("import { httpResource, HttpResourceRef } from '@angular/common/http';", pets);
        // The public signature takes optional signals, while the inner request function takes the
        // plain values; the resource calls each signal with ?.(), so a signal that was not passed
        // yields undefined.
        Assert.Contains("listPets(limit?: Signal<number | undefined>, status?: Signal<PetStatus | undefined>, xRequestId?: Signal<string | undefined>): HttpResourceRef<Array<Pet> | undefined> {\n"
            + "    const request = (limit?: number, status?: PetStatus, xRequestId?: string) => {\n", pets);
        // The header object spreads X-Request-Id only when xRequestId is truthy, so an empty or
        // missing id sends no header.
        Assert.Contains("      return { url: this.buildUrl(`/pets`), params: this.createParams(paramObj), headers: { ...(xRequestId && { 'X-Request-Id': String(xRequestId) }) } };\n"
            + "    }\n    return httpResource<Array<Pet>>(() => request(limit?.(), status?.(), xRequestId?.()));", pets);
        Assert.Contains("createPet(body: NewPet): Observable<Pet> {", pets);
    }

    [Fact]
    public void LazyResourceRequestsNothingUntilTheTriggerFires()
    {
        // WithTrigger adds a required trigger signal as the first parameter, ahead of the path
        // parameter signals.
        var pets = Generator.Run(Petstore, options => options.WithAngularOptions(angular => angular.WithHttpResources(r => r.WithTrigger())))["services/pets-service.ts"];

        Assert.Contains("getPet(trigger: Signal<boolean>, petId: Signal<number>): HttpResourceRef<Pet | undefined> {", pets);
        // When the trigger is false the request function returns undefined, which leaves Angular's
        // httpResource idle until the trigger becomes true.
        Assert.Contains("return httpResource<Pet>(() => trigger() ? request(petId()) : undefined);", pets);
    }

    [Fact]
    public void ObserveResponseReturnsTheWholeHttpResponse()
    {
        // Both options are set together, so the expected signature shows their combined effect:
        // the HttpResponse wrapper from observe plus the null that the error handling adds.
        var pets = Generator.Run(Petstore, options => options.WithAngularOptions(angular =>
        {
            angular.WithObserveResponse();
            angular.WithErrorHandling();
        }))["services/pets-service.ts"];

        Assert.Contains("import { HttpResponse } from '@angular/common/http';", pets);
        Assert.Contains("getPet(petId: number): Observable<HttpResponse<Pet> | null> {", pets);
        // The call receives an options object with observe 'response', and the closing part shows
        // the operation name 'getPet' passed after the request.
        Assert.Contains("this.buildUrl(`/pets/${petId}`),\n  { observe: 'response' }\n  ), 'getPet');", pets);
    }

    [Fact]
    public void DateTransformationMapsResponsesThatHoldDates()
    {
        var files = Generator.Run(Petstore, options => options.WithAngularOptions(angular => angular.WithResponseDateTransformation()));

        var pets = files["services/pets-service.ts"];
        Assert.Contains("protected transformDates<T>(value: T): T {", files["services/base-api-service.ts"]);
        Assert.Contains("import { map } from 'rxjs';", pets);
        // getPet returns a Pet, which holds date fields, so its response is piped through
        // transformDates.
        Assert.Contains("this.buildUrl(`/pets/${petId}`)\n    ).pipe(map(value => this.transformDates(value))));", pets);
        // delete returns void, so no map is added.
        Assert.Contains("this.http.delete<void>(\n    this.buildUrl(`/pets/${petId}`)\n    ));", pets);

        // With both date formats mapped to string, no model holds a Date. The check concatenates
        // both services so that one assertion covers every operation.
        var mapped = Generator.Run(Petstore, options =>
        {
            options.WithAngularOptions(angular => angular.WithResponseDateTransformation());
            options.WithOpenApiOptions(openApi => openApi
                .WithTypeMapping("string", "date-time", typeof(string))
                .WithTypeMapping("string", "date", typeof(string)));
        });
        Assert.DoesNotContain(".pipe(map(", mapped["services/pets-service.ts"] + mapped["services/orders-service.ts"]);
    }
}
