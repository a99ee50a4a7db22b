/*
 * Checks the Angular options that add an interceptors file or replace @Injectable with a Service
 * decorator, and the runner's refusal of a decorator value it does not know.
 */
namespace EvteNia.OpenApi.Angular.Tests;

/// <summary>
/// The options that change the service classes and what comes beside them, each set as Program.cs sets it.
/// </summary>
public class ServiceClassOptionTests
{
    private static readonly string Petstore = Generator.TestData("petstore.yaml");

    [Fact]
    public void InterceptorsAddDefaultHeadersAndLogErrors()
    {
        var files = Generator.Run(Petstore, options => options.WithAngularOptions(angular => angular.WithInterceptors()));

        var interceptors = files["interceptors/api-interceptors.ts"];
        Assert.Contains("import { BASE_URL } from '../services/injection-tokens';", interceptors);
        Assert.Contains("export const defaultHeadersInterceptor: HttpInterceptorFn = (req, next) => {", interceptors);
        Assert.Contains("return next(req.clone({ setHeaders: Object.fromEntries(headers) }));", interceptors);
        Assert.Contains("export const errorLoggingInterceptor: HttpInterceptorFn = (req, next) =>", interceptors);
        // The interceptors file is written only when the option is set.
        Assert.DoesNotContain("interceptors/api-interceptors.ts", Generator.Run(Petstore).Keys);
    }

    [Fact]
    public void WithErrorHandlingTheServicesLogErrorsAndNoInterceptorDoes()
    {
        var files = Generator.Run(Petstore, options => options.WithAngularOptions(angular => angular.WithInterceptors().WithErrorHandling()));

        var interceptors = files["interceptors/api-interceptors.ts"];
        Assert.Contains("export const defaultHeadersInterceptor", interceptors);
        // With error handling on, the services log errors themselves, so only the headers
        // interceptor is written.
        Assert.DoesNotContain("errorLoggingInterceptor", interceptors);
    }

    [Theory]
    [InlineData(false, "@Service()")]
    [InlineData(true, "@Service({ autoProvided: false })")]
    public void ServiceDecoratorReplacesInjectableAndUsesInject(bool componentScoped, string decorator)
    {
        // The theory covers the default decorator and ComponentScoped, which adds autoProvided:
        // false.
        var files = Generator.Run(Petstore, options => options.WithAngularOptions(angular =>
        {
            if (componentScoped)
                angular.WithServiceDecorator(x => x.ComponentScoped());
            else
                angular.WithServiceDecorator();
        }));

        var pets = files["services/pets-service.ts"];
        Assert.Contains("import { Service } from '@angular/core';", pets);
        Assert.Contains(decorator + "\nexport class PetsService", pets);
        // Both forms use inject() fields instead of a constructor, in the services and in
        // BaseApiService.
        Assert.DoesNotContain("constructor", pets);
        Assert.Contains(decorator + "\nexport class BaseApiService", files["services/base-api-service.ts"]);
        Assert.Contains("protected readonly http = inject(HttpClient);", files["services/base-api-service.ts"]);
    }

    [Fact]
    public void AServiceDecoratorValueOutsideTheTwoIsRefused()
    {
        var output = Path.Combine(Generator.NewFolder(), "out");
        // The runner is started in its own process because it ends with exit code 1 on an unknown
        // argument.
        var (exitCode, _, error) = Generator.RunProgram(Petstore, output, "--service-decorator", "root");

        Assert.Equal(1, exitCode);
        Assert.Contains("Argument 'root' not recognized.", error);
        // The output subfolder is never created, so the argument is refused before anything is
        // written.
        Assert.False(Directory.Exists(output));
    }
}
