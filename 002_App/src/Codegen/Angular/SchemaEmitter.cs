/*
 * Builds the Angular client for a set of operations by adding files to a SchemaDefinition: an
 * injection-tokens file, a shared BaseApiService, an optional interceptors file and one service
 * class per operation tag. Generate drives the order: the tokens file comes first because the base
 * service, the interceptors and the service classes import it, and the base service node is then
 * handed to every service file. WriteApiClass resolves a unique method name for each operation
 * before handing the operation to the injected service generator. GetCommonMethods and
 * GenerateHandleErrorMethod produce the TypeScript helper methods that the base service holds,
 * switched by the error-handling and date options.
 */
using Abstractions;
using App.Documents;
using App.OpenApi;
using App.Reflection.Proxies;
using Codegen.Core;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ITokenFileHeader = App.Reflection.Proxies.IPathSelector;
using OutputFile = App.OpenApi.EmittedNode;
using ServiceResponse = App.Documents.IEntitySchema;

namespace Codegen.Angular;

/// <summary>
/// Generates Angular client code using HttpClient (targeting Angular)
/// </summary>
internal class SchemaEmitter : IServiceWriter
{
    /// <summary>
    /// Writes the body of each operation method; WriteApiClass calls it once per operation, under
    /// the operation's resolved name.
    /// </summary>
    private readonly IServiceGenerator serviceGenerator;
    /// <summary>
    /// Supplies the service class name used as the file key and resolves operation method names so
    /// that they do not clash within a service.
    /// </summary>
    private readonly IFileNameBuilder fileNameBuilder;

    /// <summary>
    /// Initializes a new instance of the <see cref="SchemaEmitter"/> class.
    /// </summary>
    /// <param name="serviceGenerator">The generator that writes the service methods.</param>
    /// <param name="fileNameBuilder">The builder for file, class and method names.</param>
    public SchemaEmitter(
        IServiceGenerator serviceGenerator,
        IFileNameBuilder fileNameBuilder)
    {
        this.serviceGenerator = serviceGenerator;
        this.fileNameBuilder = fileNameBuilder;
    }

    /// <summary>
    /// Generates all client code for the given operations.
    /// </summary>
    /// <param name="context">The definition the generated files are added to.</param>
    /// <param name="endpoints">The operations to generate code from.</param>
    /// <param name="config">The Angular generator options.</param>
    /// <param name="typeWriter">The writer for operation types.</param>
    public void Generate(
        SchemaDefinition context,
        IEnumerable<IOperation> endpoints,
        InjectableBuilder config,
        IPropertyFilter typeWriter)
    {
        // With no operations, nothing is added to the context at all, not even the tokens or base
        // service files.
        if (!endpoints.Any())
        {
            return;
        }

        // Materialised once so that the later loops and grouping do not enumerate the source
        // again.
        var endpointsList = endpoints.ToList();

        var bodyParameterHelper = new BodyParameterHelper();
        foreach (var endpoint in endpointsList)
        {
            if (endpoint.Parameters != null)
            {
                foreach (var parameter in endpoint.Parameters)
                {
                    bodyParameterHelper.Register(parameter);
                }
            }
        }

        // Both the base service and the tokens file go to the "services" folder, which is the same
        // folder each tag's service file uses.
        var baseServicePath = "services";
        var tokensPath = "services";
        // Must run before the base service and interceptors, since both take the returned node and
        // add it as an import.
        var injectionTokensFile = GenerateInjectionTokensFile(context, config, tokensPath);
        // The returned node is passed to each service file as its base type.
        var baseApiServiceFile = WriteBaseApiService(context, config, baseServicePath, injectionTokensFile);
        // The interceptors file goes to its own fixed "interceptors" folder and is written only
        // when the Interceptors option is set.
        if (config.Interceptors)
        {
            GenerateInterceptorsFile(context, config, injectionTokensFile);
        }

        // Generate API files - one per tag
        foreach (var group in endpointsList.GroupBy(e => e.OperationTag))
        {
            // Operations without a tag share one group whose key is null; WriteApiClass later
            // names them with the tag "Api".
            var tag = group.Key;
            var groupEndpoints = group.ToList();

            fileNameBuilder.ServiceClassName(tag, config);
            fileNameBuilder.ServiceDocumentName(tag, config);

            // Each tag's file is placed in the same "services" folder as the base service and
            // tokens file.
            var tagFolder = "services";
            WriteServiceFile(context,
                tag,
                groupEndpoints,
                config,
                typeWriter,
                baseApiServiceFile,
                injectionTokensFile,
                tagFolder);
        }
    }

    /// <summary>
    /// Generates the API file - one per tag/namespace
    /// </summary>
    public void WriteServiceFile(
        SchemaDefinition context,
        string tag,
        IEnumerable<IOperation> endpoints,
        InjectableBuilder config,
        IPropertyFilter typeWriter,
        IMetadataBag? baseApiService = null,
        IResolverSource? injectionTokensFile = null,
        string? customPath = null)
    {
        // The service class name built for the tag is also the key under which the file is added
        // to the context.
        var apiFile = fileNameBuilder.ServiceClassName(tag, config);

        // Add API class to services file
        if (baseApiService != null)
        {
            // This branch and the one below differ only in SetType, which attaches the base
            // service node; without a base service the file is added with no base type.
            context.AddFile(apiFile, (ServiceResponse response) => response
                .Configure((IGenericSelector header) =>
                {
                    if (!string.IsNullOrEmpty(customPath))
                    {
                        // An empty or null customPath leaves the header path as AddFile set it.
                        header.SetPath(customPath);
                    }
                })
                .Configure((ISourceWriter sw) => WriteApiClass(
                    sw,
                    endpoints,
                    config,
                    typeWriter,
                    injectionTokensFile))
                .SetType(baseApiService), out OutputFile _);
            return;
        }

        // Reached only when no base service node was given.
        context.AddFile(apiFile, (ServiceResponse response) => response
            .Configure((IGenericSelector header) =>
            {
                if (!string.IsNullOrEmpty(customPath))
                {
                    header.SetPath(customPath);
                }
            })
            .Configure((ISourceWriter sw) => WriteApiClass(
                sw,
                endpoints,
                config,
                typeWriter,
                injectionTokensFile)));
    }

    /// <summary>
    /// Generates the API BaseService 
    /// </summary>
    public IMetadataBag WriteBaseApiService(
        SchemaDefinition context,
        InjectableBuilder config,
        string? customPath = null,
        IResolverSource? injectionTokensFile = null)
    {
        // Add API base service file
        context.AddFile("BaseApiService", (ServiceResponse response) => response
            .Configure((IGenericSelector header) =>
            {
                // Same path rule as the service files: a null or empty customPath keeps the
                // default location.
                if (!string.IsNullOrEmpty(customPath))
                {
                    header.SetPath(customPath);
                }
            })
            .Configure((ISourceWriter sw) => WriteApiBaseService(
                sw,
                config,
                injectionTokensFile)), out OutputFile file);

        // The node written by AddFile's out parameter; Generate passes it on as baseApiService to
        // every tag's service file.
        return file;
    }

    /// <summary>
    /// Generates the injection tokens file with InjectionToken for the configuration
    /// </summary>
    private IResolverSource GenerateInjectionTokensFile(
        SchemaDefinition context,
        InjectableBuilder config,
        string? customPath = null)
    {
        // The file holds a single exported InjectionToken<string> whose constant name and token
        // description both come from BaseUrlVariableName.
        context.AddFile("injection-tokens", (DeclarationSet tokens) => tokens
            .Configure((ITokenFileHeader header) =>
            {
                if (!string.IsNullOrEmpty(customPath))
                {
                    header.SetPath(customPath);
                }
            })
            .Configure((DeclarationWriter sw) =>
            {
                // Import InjectionToken from Angular core
                sw.AddImport("import { InjectionToken } from '@angular/core';");

                // With BaseUrlVariableName set to BASE_URL this emits export const BASE_URL = new
                // InjectionToken<string>('BASE_URL'); the base service and interceptors inject the
                // same constant.
                sw.AddTypeList($"export const {config.BaseUrlVariableName} = new InjectionToken<string>('{config.BaseUrlVariableName}');");
            }), out IResolverSource file);

        return file;
    }

    /// <summary>
    /// Generates the interceptors file with functional interceptors that an application registers
    /// with provideHttpClient(withInterceptors([...]))
    /// </summary>
    private void GenerateInterceptorsFile(
        SchemaDefinition context,
        InjectableBuilder config,
        IResolverSource injectionTokensFile)
    {
        // The path is fixed to "interceptors" and ignores any custom services path.
        context.AddFile("api-interceptors", (DeclarationSet interceptors) => interceptors
            .Configure((ITokenFileHeader header) => header.SetPath("interceptors"))
            .Configure((DeclarationWriter sw) =>
            {
                sw.AddImport("import { InjectionToken, inject } from '@angular/core';");
                sw.AddImport("import { HttpInterceptorFn } from '@angular/common/http';");
                // Brings in the base URL token, which the defaultHeadersInterceptor injects to
                // decide whether a request goes to the API.
                sw.AddImport(injectionTokensFile);

                // The services never send their defaultHeaders (createHeaders has no caller), so
                // the default headers are added here only, and only to requests to the API.
                sw.AddTypeList(
@"/** Headers added to every request to the API that does not set them itself. */
export const DEFAULT_HEADERS = new InjectionToken<Record<string, string>>('DEFAULT_HEADERS', { factory: () => ({}) });

/** Adds the DEFAULT_HEADERS to requests whose URL starts with " + config.BaseUrlVariableName + @"; headers set by the call win. */
export const defaultHeadersInterceptor: HttpInterceptorFn = (req, next) => {
  if (!req.url.startsWith(inject(" + config.BaseUrlVariableName + @"))) {
    return next(req);
  }
  const headers = Object.entries(inject(DEFAULT_HEADERS)).filter(([name]) => !req.headers.has(name));
  return next(req.clone({ setHeaders: Object.fromEntries(headers) }));
};");

                // With error handling on, the services' handleError already logs each failure.
                if (!config.Enabled)
                {
                    // The tap operator is imported only together with the logging interceptor that
                    // uses it.
                    sw.AddImport("import { tap } from 'rxjs';");
                    sw.AddTypeList(
@"/** Logs each failed request, then passes the error on. */
export const errorLoggingInterceptor: HttpInterceptorFn = (req, next) =>
  next(req).pipe(tap({ error: (error: unknown) => console.error(`Error in ${req.method} ${req.urlWithParams}:`, error) }));");
                }
            }), out IResolverSource _);
    }

    #region Private Generate Methods

    /// <summary>
    /// Writes the API class with all methods
    /// </summary>
    private void WriteApiClass(
        ISourceWriter writer,
        IEnumerable<IOperation> endpointsList,
        InjectableBuilder config,
        IPropertyFilter typeWriter,
        IResolverSource? injectionTokensFile = null)
    {
        // Add Angular imports
        writer.AddImport(config.ServiceDecorator ? "import { Service } from '@angular/core';" : "import { Injectable } from '@angular/core';");
        // Observable is imported unconditionally because the generated methods return it.
        writer.AddImport("import { Observable } from 'rxjs';");

        // Only the first endpoint that typeWriter accepts is written; this loop just checks that
        // one exists before First is called.
        var needsTypeWriter = false;
        foreach (var endpoint in endpointsList)
        {
            if (typeWriter.CanWrite(endpoint))
            {
                needsTypeWriter = true;
                break;
            }
        }

        if (needsTypeWriter)
        {
            var writableEndpoint = endpointsList.First(e => typeWriter.CanWrite(e));
            typeWriter.Write(writableEndpoint, writer);
        }

        // A null ProvidedIn gives @Injectable(); ProvidedIn set to root gives @Injectable({
        // providedIn: 'root' }). The value is unused when the service decorator is chosen.
        var decoratorArgs = config.ProvidedIn != null
             ? $"{{ providedIn: '{config.ProvidedIn}' }}"
             : "";

        // With documentation on, the class comment is written before its decorator.
        if (config.GetEmitDocumentation())
        {
            // The service comment is built from a definition derived from all of this service's
            // endpoints together with the config.
            var serviceNameFormatter = new ServiceNameFormatter();
            writer.WithName(new JsDocGenerator(serviceNameFormatter).BuildServiceComment(serviceNameFormatter.BuildServiceDefinition(endpointsList), config));
        }

        // The decorator is written after the optional comment so that the comment ends up directly
        // above the decorator.
        writer.WithName(config.ServiceDecorator ? ServiceDecorator(config) : $"@Injectable({decoratorArgs})");

        // Non-standalone classes receive HttpClient and the base URL by constructor injection and
        // pass both to super, matching the base service's non-standalone constructor; standalone
        // classes rely on the base service's inject() fields and get no constructor.
        if (!config.Standalone)
        {
            writer.AddImport("import { Inject } from '@angular/core';");
            writer.AddImport("import { HttpClient } from '@angular/common/http';");

            if (injectionTokensFile != null)
            {
                // The token file import is needed for the @Inject argument in the constructor
                // below.
                writer.AddImport(injectionTokensFile);
            }

            writer.AddTypeList(
@"constructor(
  protected override readonly http: HttpClient,
  @Inject(" + config.BaseUrlVariableName + @") baseUrl: string
) {
  super(http, baseUrl);
}");
        }

        // Track which names we've already used within this service
        var usedMethodNames = new HashSet<string>();
        // Copied to a list so the two passes and the Any checks below see the same endpoints in
        // the same order.
        var endpoints = endpointsList.ToList();

        // First pass: determine final method names for all endpoints
        var methodNameMap = new Dictionary<IOperation, string>();
        // Names are resolved in endpoint order, and each name joins usedMethodNames before the
        // next endpoint, so the builder always sees which names earlier endpoints already took;
        // later endpoints therefore give way on a clash.
        foreach (var endpoint in endpoints)
        {
            // Untagged operations are resolved with the tag "Api".
            var tag = endpoint.OperationTag ?? "Api";
            var finalMethodName = fileNameBuilder.ResolveOperationName(endpoint, usedMethodNames, tag, endpoints, config);
            methodNameMap[endpoint] = finalMethodName;
            usedMethodNames.Add(finalMethodName);
        }

        // The imports that the options below add to the methods, each only where a method uses it.
        if (endpoints.Any(e => config.WritesResource(e)))
        {
            // Signal, httpResource and HttpResourceRef are imported only when at least one
            // endpoint is written as a resource.
            writer.AddImport("import { Signal } from '@angular/core';");
            writer.AddImport("import { httpResource, HttpResourceRef } from '@angular/common/http';");
        }

        // HttpResponse is needed only when full responses are observed and some endpoint is a
        // plain Observable method rather than a resource.
        if (config.ObserveResponse && endpoints.Any(e => !config.WritesResource(e)))
        {
            writer.AddImport($"import {{ {TypeScriptKeywords.HttpResponse} }} from '@angular/common/http';");
        }

        // map is imported for Observable methods whose responses get dates transformed; resource
        // endpoints are excluded from this check.
        if (endpoints.Any(e => !config.WritesResource(e) && config.TransformsDates(e)))
        {
            writer.AddImport("import { map } from 'rxjs';");
        }

        // Second pass: generate code with the predetermined names
        foreach (var endpoint in endpoints)
        {
            // Temporarily use the final method name for this endpoint
            var originalMethodName = endpoint.MethodName;
            // The resolved name is set on the shared operation only while the generator writes it,
            // then put back, so the operation keeps its own name after this service is written.
            endpoint.MethodName = methodNameMap[endpoint];

            serviceGenerator.Dispatch(writer, endpoint, config, typeWriter);

            // Restore original name
            endpoint.MethodName = originalMethodName;
        }
    }

    /// <summary>
    /// Writes the API base service with all common methods
    /// </summary>
    private void WriteApiBaseService(
        ISourceWriter writer,
        InjectableBuilder config,
        IResolverSource? injectionTokensFile = null
        )
    {
        // Add Angular imports
        if (config.Standalone)
        {
            // Standalone mode imports inject alongside whichever decorator symbol is used, since
            // its fields are filled with inject().
            _ = writer.AddImport($"import {{ {(config.ServiceDecorator ? "Service" : "Injectable")}, inject }} from '@angular/core';");
        }
        else
        {
            // Non-standalone mode uses constructor injection, so Inject is imported instead of
            // inject.
            _ = writer.AddImport("import { Injectable } from '@angular/core';");
            _ = writer.AddImport("import { Inject } from '@angular/core';");
        }

        _ = writer.AddImport("import { HttpClient, HttpHeaders, HttpParams, HttpErrorResponse } from '@angular/common/http';");
        // of is imported only with error handling on, because only the generated handleError
        // returns of(...).
        _ = writer.AddImport($"import {{ Observable, throwError{(config.Enabled ? ", of" : "")} }} from 'rxjs';");

        if (config.Enabled)
        {
            // catchError and OperatorFunction are used only by the status-aware handleError that
            // error handling adds.
            _ = writer.AddImport("import { catchError } from 'rxjs/operators';");
            _ = writer.AddImport("import { OperatorFunction } from 'rxjs';");
        }

        // The base service needs the token file for its base URL, whether it reads it through
        // inject() or @Inject.
        _ = writer.AddImport(injectionTokensFile);

        // The base service's Injectable carries no providedIn argument, unlike the service
        // classes.
        _ = writer.WithName(config.ServiceDecorator ? ServiceDecorator(config) : "@Injectable()");

        if (config.Standalone)
        {
            // Standalone fields are filled by inject() at construction, so no constructor is
            // written.
            _ = writer.AddTypeList(
@"protected readonly http = inject(HttpClient);
protected readonly baseUrl = inject(" + config.BaseUrlVariableName + @");
protected defaultHeaders: Record<string, string> = {};");
        }
        else
        {
            // baseUrl is declared without an initialiser here and assigned in the constructor
            // below.
            _ = writer.AddTypeList(
@"protected readonly baseUrl: string;
protected defaultHeaders: Record<string, string> = {};"
);

            _ = writer.AddTypeList(
@"constructor(
  protected readonly http: HttpClient,
  @Inject(" + config.BaseUrlVariableName + @") baseUrl: string
) {
  this.baseUrl = baseUrl;
}");
        }

        // Each helper is added as its own entry, in the order GetCommonMethods lists them.
        foreach (var method in GetCommonMethods(config))
        {
            _ = writer.AddTypeList(method);
        }
    }

    /// <summary>
    /// Angular 22's @Service() decorator; a component-scoped service is not provided automatically.
    /// The service decorator setting turns Standalone on, so these services use inject().
    /// </summary>
    private static string ServiceDecorator(InjectableBuilder config)
    {
        // ServiceAutoProvided picks the bare decorator; otherwise autoProvided: false is passed
        // explicitly.
        return config.ServiceAutoProvided ? "@Service()" : "@Service({ autoProvided: false })";
    }

    /// <summary>
    /// Generates common methods
    /// </summary>
    private IEnumerable<string> GetCommonMethods(InjectableBuilder config)
    {
        // buildUrl, createHeaders and createParams are always emitted. buildUrl adds a leading
        // slash when missing, so users and /users both give baseUrl + /users. createParams skips
        // undefined values, writes Dates as ISO strings, appends arrays of primitives as repeated
        // keys ({ ids: [1, 2] } gives ids=1&ids=2) and stringifies anything else, so null becomes
        // "null".
        var methods = new List<string>();

        // Helper method to build full URL
        methods.Add(
@"  /**
  * Builds the full URL for an API endpoint
  */
  protected buildUrl(path: string): string {
    const cleanPath = path.startsWith('/') ? path : `/${path}`;
    return `${this.baseUrl}${cleanPath}`;
  }");


        // Headers creation method
        methods.Add(
@"  /**
  * Creates HTTP headers with defaults
  */
  protected createHeaders(additionalHeaders?: Record<string, string>): HttpHeaders {
    const headers = { ...this.defaultHeaders, ...additionalHeaders };
    return new HttpHeaders(headers);
  }");

        // Query params creation method
        methods.Add(
@"  /**
  * Converts an object to HTTP params that can be passed directly to HttpClient
  */
  protected createParams(params?: unknown): HttpParams {
    let httpParams = new HttpParams();

    if (!params) return httpParams;

    // Type guard to ensure params is an object
    if (typeof params !== 'object' || params === null) {
      return httpParams;
    }

    // Now we can safely treat params as Record<string, unknown>
    const recordParams = params as Record<string, unknown>;

    for (const key of Object.keys(recordParams)) {
      const value = recordParams[key];

      if (value === undefined) continue;

      if (value instanceof Date) {
        httpParams = httpParams.set(key, value.toISOString());
      } else if (
        typeof value === 'string' ||
        typeof value === 'number' ||
        typeof value === 'boolean'
      ) {
        httpParams = httpParams.set(key, value.toString());
      } else if (
        Array.isArray(value) &&
        value.every(v => typeof v === 'string' || typeof v === 'number' || typeof v === 'boolean')
      ) {
        value.forEach(v => {
          httpParams = httpParams.append(key, v.toString());
        });
      } else {
        httpParams = httpParams.set(key, String(value));
      }
    }

    return httpParams;
  }");

        // Error handling method
        if (!config.Enabled)
        {
            // With error handling off, createRequest just calls the factory and keeps the type T,
            // and handleError logs and rethrows the error as it is.
            methods.Add("/**\n* Creates a request (passthrough when error handling is disabled)\n* @param requestFactory Function that returns the HTTP observable\n* @returns Observable without error handling\n*/\nprotected createRequest<T>(\n  requestFactory: () => Observable<T>\n): Observable<T> {\n  return requestFactory();\n}");
            methods.Add("/**\n* Handles HTTP errors\n*/\nprotected handleError(error: HttpErrorResponse): Observable<never> {\n  let errorMessage = 'An error occurred';\n  if (error.error instanceof ErrorEvent) {\n    // Client-side error\n    errorMessage = `Error: ${error.error.message}`;\n  } else {\n    // Server-side error\n    errorMessage = `Error Code: ${error.status}\\nMessage: ${error.message}`;\n  }\n  console.error(errorMessage);\n  return throwError(() => error);\n}");
        }
        else
        {
            // With error handling on, createRequest takes an operationId and pipes the request
            // through the handleError operator, which widens the result to T | null because some
            // statuses resolve to null.
            methods.Add("/**\n* Creates a request with error handling\n* @param requestFactory Function that returns the HTTP observable\n* @param operationId Identifier for the operation (for logging/debugging)\n* @returns Observable with error handling applied\n*/\nprotected createRequest<T>(\n  requestFactory: () => Observable<T>,\n  operationId: string\n): Observable<T | null> {\n  return requestFactory().pipe(\n    this.handleError<T>(operationId)\n  );\n}");
            // The status-aware handleError, plus getDefaultValue when needed, is built from the
            // configured behaviors.
            methods.Add(GenerateHandleErrorMethod(config));
        }

        // Date helper, applied by the methods whose response holds dates
        if (config.ResponseDateTransformation)
        {
            // Added only when ResponseDateTransformation is set. The generated helper turns
            // strings of the form YYYY-MM-DD, optionally followed by a time, fraction and offset,
            // into Date objects; it walks arrays into new arrays but changes object properties in
            // place.
            methods.Add(
@"  /**
  * Turns ISO date and date-time strings into Date objects, at any depth
  */
  protected transformDates<T>(value: T): T {
    if (typeof value === 'string' && /^\d{4}-\d{2}-\d{2}(T\d{2}:\d{2}(:\d{2}(\.\d+)?)?(Z|[+-]\d{2}:?\d{2})?)?$/.test(value)) {
      return new Date(value) as T;
    }
    if (Array.isArray(value)) {
      return value.map(item => this.transformDates(item)) as T;
    }
    if (value !== null && typeof value === 'object') {
      const record = value as Record<string, unknown>;
      for (const key of Object.keys(record)) {
        record[key] = this.transformDates(record[key]);
      }
    }
    return value;
  }");
        }

        // The list order is the member order in the generated base service.
        return methods;
    }

    /// <summary>
    /// Generates the handleError method with smart status code handling
    /// </summary>
    private string GenerateHandleErrorMethod(InjectableBuilder config)
    {
        // Ensure error handling options exist
        if (config.Config == null)
        {
            // When no options exist, defaults are created with the 4xx-null, 5xx-throw mode and
            // stored back on config, so later reads of config.Config see the same object.
            var errorHandlingOptions = new ErrorHandlingOptions();
            errorHandlingOptions.SetMode(ExportMode.Return4xx_Null_5xx_Throw);
            config.Config = errorHandlingOptions;
        }

        var sb = new StringBuilder();
        sb.AppendLine(@"  /**");
        sb.AppendLine(@"  * Handles HTTP errors with smart status-based behavior");
        sb.AppendLine(@"  * @param operationId The operation identifier for debugging");
        sb.AppendLine(@"  * @returns An RxJS operator that handles errors based on status codes");
        sb.AppendLine(@"  */");
        sb.AppendLine(@"  protected handleError<T>(operationId: string): OperatorFunction<T, T | null> {");
        sb.AppendLine(@"    return catchError<T, Observable<T | null>>((error: HttpErrorResponse) => {");
        sb.AppendLine(@"      // Log error with operation context for debugging");
        sb.AppendLine(@"      console.error(`Error in ${operationId}:`, error);");

        // Maps each HTTP status code to the behavior used for it; the code below groups status
        // codes by behavior.
        var behaviors = config.Config.ResolveBehaviors();

        // Generate cases for each behavior type
        foreach (var behaviorGroup in behaviors
            .GroupBy(kv => kv.Value)
            .Where(g => g.Any())
            .OrderBy(g => g.Key))
        {
            var behaviorType = behaviorGroup.Key;
            var statusCodes = behaviorGroup.Select(kv => kv.Key).OrderBy(k => k).ToList();
            var statusCodesStr = string.Join(", ", statusCodes);
            var variableName = GetBehaviorVariableName(behaviorType);

            sb.AppendLine(@"      // " + GetBehaviorDescription(behaviorType));
            sb.AppendLine(@"      const " + variableName + @" = [" + statusCodesStr + @"];");
            sb.AppendLine(@"      if (" + variableName + @".includes(error.status)) {");

            // An ImportMode outside these four cases leaves the if block empty, so those codes
            // fall through to the default return below.
            switch (behaviorType)
            {
                case ImportMode.ReturnNull:
                    sb.AppendLine(@"        return of(null as T | null);");
                    break;

                case ImportMode.ReturnEmptyObject:
                    // The error body is returned as the result, cast to T.
                    sb.AppendLine(@"        return of(error.error as T);");
                    break;

                case ImportMode.ReturnDefaultValue:
                    // The call relies on getDefaultValue, which is emitted further down under the
                    // same condition.
                    sb.AppendLine(@"        return of(this.getDefaultValue<T>());");
                    break;

                case ImportMode.Throw:
                    sb.AppendLine(@"        return throwError(() => error);");
                    break;
            }

            sb.AppendLine(@"      }");
            sb.AppendLine(@"");
        }

        // Add default behavior if specified
        if (config.Config.GetMode() == ExportMode.Return4xx_Null_5xx_Throw)
        {
            sb.AppendLine(@"      // Default: 4xx returns null, 5xx throws");
            sb.AppendLine(@"      return error.status < 500");
            sb.AppendLine(@"        ? of(null as T | null)");
            sb.AppendLine(@"        : throwError(() => error);");
        }
        else
        {
            sb.AppendLine(@"      // Default behavior: throw");
            sb.AppendLine(@"      return throwError(() => error);");
        }

        sb.AppendLine(@"    });");
        sb.AppendLine(@"  }");

        // Generate helper method for default value if needed
        if (behaviors.Values.Any(b => b == ImportMode.ReturnDefaultValue))
        {
            sb.AppendLine(@"");
            sb.AppendLine(@"  /**");
            sb.AppendLine(@"  * Returns a default value for the given type");
            sb.AppendLine(@"  */");
            sb.AppendLine(@"  protected getDefaultValue<T>(): T {");
            sb.AppendLine(@"    return {} as T;");
            sb.AppendLine(@"  }");
        }

        // Trailing line breaks are trimmed so the text ends at the closing brace, like the other
        // helper strings.
        return sb.ToString().TrimEnd('\r', '\n');
    }

    /// <summary>
    /// Gives the TypeScript const name for a behavior's status-code array; any unlisted value falls
    /// back to statusCodes.
    /// </summary>
    private string GetBehaviorVariableName(ImportMode behaviorType)
    {
        return behaviorType switch
        {
            ImportMode.ReturnNull => "nullStatusCodes",
            ImportMode.ReturnEmptyObject => "errorStatusCodes",
            ImportMode.ReturnDefaultValue => "defaultStatusCodes",
            ImportMode.Throw => "throwStatusCodes",
            _ => "statusCodes"
        };
    }

    /// <summary>
    /// Gives the one-line comment written above each behavior's block; any unlisted value falls
    /// back to a generic description.
    /// </summary>
    private string GetBehaviorDescription(ImportMode behaviorType)
    {
        return behaviorType switch
        {
            ImportMode.ReturnNull => "Return null",
            ImportMode.ReturnEmptyObject => "Return error body",
            ImportMode.ReturnDefaultValue => "Return default value",
            ImportMode.Throw => "Throw error",
            _ => "Handle status codes"
        };
    }

    #endregion Private Generate Methods
}
