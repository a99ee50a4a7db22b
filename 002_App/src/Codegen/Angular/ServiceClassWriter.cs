/*
 * Writes an Angular service class into a source writer from a ServiceConfig. WriteService checks
 * the config and writes the imports. It then names the class with an @Injectable decorator, adds
 * the HttpClient constructor or inject field, and writes every operation in order. Each operation
 * becomes one method. Its signature comes from the config's signature generator, an optional
 * query-parameter block from its documentation generator, and its indented body from its HTTP call
 * generator. ValidateContent and WriteFooter only check their arguments.
 */
using App.Reflection.Proxies;
using Codegen.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Codegen.Angular;

internal class ServiceClassWriter : IImportCollector
{
    public void WriteService(ISourceWriter content, ServiceConfig context)
    {
        if (content == null)
            throw new ArgumentNullException(nameof(content));
        if (context == null)
            throw new ArgumentNullException(nameof(context));

        // Validation runs before anything is written, so a failing config throws with all its
        // messages joined by commas and leaves the writer untouched.
        var validationErrors = context.Validate();
        if (validationErrors.Any())
        {
            throw new InvalidOperationException(
                $"Service generation context validation failed: {string.Join(", ", validationErrors)}"
            );
        }
        var generationOptions = context.GetOptions();
        context.GetImportManager().WriteImports(content, generationOptions);
        // With ProvidedIn set to "root" this gives "{ providedIn: 'root' }" and the name
        // "@Injectable({ providedIn: 'root' })". A null options object or a null ProvidedIn gives
        // "@Injectable()".
        var providedIn = context.GetOptions()?.ProvidedIn != null ? $"{{ providedIn: '{context.GetOptions().ProvidedIn}' }}" : "";
        content.WithName($"@Injectable({providedIn})");
        WriteConstructor(content, context);
        WriteOperations(content, context.GetOperations(), context);
    }
    public void WriteConstructor(ISourceWriter content, ServiceConfig context)
    {
        if (content == null)
            throw new ArgumentNullException(nameof(content));
        if (context == null)
            throw new ArgumentNullException(nameof(context));
        // Standalone services get an inject() field instead of a constructor. When a metadata
        // source exists, neither a field nor a constructor is written.
        if (context.GetOptions()?.Standalone == true)
        {
            if (!context.HasMetadataSource())
                content.AddTypeList("  private readonly http = inject(HttpClient);");
            return;
        }
        var p = new StringBuilder();
        p.AppendLine("  constructor(private http: HttpClient) {");
        // super() is emitted only with a metadata source, because TypeScript accepts it only in a
        // class that extends another.
        if (context.HasMetadataSource())
            p.AppendLine("    super();");
        p.Append("  }");
        content.AddTypeList(p.ToString());
    }
    public void WriteOperations(ISourceWriter content, IEnumerable<IOperation> operationList, ServiceConfig context)
    {
        if (content == null)
            throw new ArgumentNullException(nameof(content));
        if (context == null)
            throw new ArgumentNullException(nameof(context));
        // A null operation list writes nothing, whereas a null content or context throws.
        if (operationList == null)
            return;
        var operations = operationList.ToList();
        for (int index = 0; index < operations.Count; index++)
        {
            var op = operations[index];
            // A blank line separates consecutive methods, with none before the first.
            if (index > 0)
            {
                content.AddTypeList("");
            }

            WriteOperation(content, op, context);
        }
    }
    public void ValidateContent(ISourceWriter content, ServiceConfig context)
    {
        if (content == null)
            throw new ArgumentNullException(nameof(content));
    }
    public void WriteOperation(ISourceWriter content, IOperation operation, ServiceConfig context)
    {
        if (content == null)
            throw new ArgumentNullException(nameof(content));
        if (operation == null)
            throw new ArgumentNullException(nameof(operation));
        if (context == null)
            throw new ArgumentNullException(nameof(context));

        var (methodNameStr, _, parametersResult) = context.GetSignatureGenerator().BuildOperationSignature(operation, context.GetOptions());
        // The parameter block is written only when the options threshold is positive and a
        // documentation generator is set. Each of its lines gets a two-space indent, and blank
        // lines are kept.
        if (context.GetOptions().GetOptionsThreshold() > 0 && context.DocumentationGenerator != null)
        {
            string paramObjCode = context.DocumentationGenerator.GetParamsCode(operation, parametersResult);
            if (!string.IsNullOrWhiteSpace(paramObjCode))
            {
                var paramLines = paramObjCode.Split('\n');
                foreach (var l in paramLines)
                {
                    content.AddTypeList($"  {l}");
                }
            }
        }
        string body = context.GetHttpCallGenerator().GenerateRequestWithParameters(operation, context.GetOptions(), parametersResult);

        content.AddTypeList($"  {methodNameStr} {{");
        // Body lines are indented four spaces inside the method braces, and blank or
        // whitespace-only lines are dropped.
        var bodyLines = body.Split('\n');
        foreach (var line in bodyLines)
        {
            if (!string.IsNullOrWhiteSpace(line))
            {
                content.AddTypeList($"    {line}");
            }
        }

        content.AddTypeList("  }");
    }
    public void WriteFooter(ISourceWriter content, ServiceConfig context)
    {
        if (content == null)
            throw new ArgumentNullException(nameof(content));
        if (context == null)
            throw new ArgumentNullException(nameof(context));
    }
}
