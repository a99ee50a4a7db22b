/*
 * Turns an OpenAPI source into an ApiDescription in three steps. ReadSource resolves a URL, file
 * path or inline text to document text. ReadDocument parses that text with the Microsoft.OpenApi
 * string reader. A ServiceContainer built for the call then resolves IClientFactory to generate
 * the description. Every entry point gets its container from CreateContainer, so setting
 * ContainerFactory changes the services used by all of them. Strict validation makes reader
 * diagnostics fatal.
 */
using System;
using System.Linq;
using Microsoft.OpenApi.Models;
using Microsoft.OpenApi.Readers;
using Codegen.Core;

namespace App.Documents {
    using System.IO;

    internal static class OpenApiDocumentLoader {
        /// <summary>
        /// When set, this replaces the default registration for every load. It receives the
        /// FilterOptions passed in, or null when the parameterless CreateContainer is used.
        /// </summary>
        private static Func<FilterOptions, ServiceContainer> containerFactory;
        internal static Func<FilterOptions, ServiceContainer> ContainerFactory() {
            return containerFactory;
        }
        internal static void ContainerFactory(Func<FilterOptions, ServiceContainer> value) {
            containerFactory = value;
        }
        private static ServiceContainer CreateContainer() {
            return CreateContainer(null);
        }
        /// <summary>
        /// Without a factory, a new container is built and the default services registered on each
        /// call, so one load never shares cached service instances with another.
        /// </summary>
        private static ServiceContainer CreateContainer(FilterOptions options) {
            if (containerFactory != null)
                return containerFactory(options);
            ServiceContainer container = new ServiceContainer();
            ServiceRegistrar.Register(container, options);
            return container;
        }
        public static ApiDescription LoadFromSource(string source) {
            return LoadFromSource(source, false);
        }
        public static ApiDescription LoadFromSource(string source, bool strictValidation) {
            return ParseContent(ReadSource(source), strictValidation);
        }
        /// <summary>
        /// The checks run in order. An empty source throws. An absolute http or https URI is
        /// fetched. A name with a spec extension, or a rooted path, must exist as a file. Other
        /// path-like strings are read if the file exists. Anything else is returned as the document
        /// text itself.
        /// </summary>
        private static string ReadSource(string source) {
            if (string.IsNullOrEmpty(source)) {
                throw new ArgumentException("OpenAPI source cannot be null or empty", nameof(source));
            }
            // Absolute URIs with other schemes, such as file, fall through to the path checks
            // below.
            if (Uri.TryCreate(source, UriKind.Absolute, out var uri)) {
                if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps) {
                    // The call blocks on the async fetch. GetAwaiter().GetResult() rethrows the
                    // fetch's own exception rather than an AggregateException.
                    return CreateContainer().Resolve<IAsyncTextReader>().FetchTextAsync(uri.ToString()).GetAwaiter().GetResult();
                }
            }
            bool hasSpecExtension = source.EndsWith(".json", StringComparison.OrdinalIgnoreCase) ||
                        source.EndsWith(".yaml", StringComparison.OrdinalIgnoreCase) ||
                        source.EndsWith(".yml", StringComparison.OrdinalIgnoreCase);
            if (hasSpecExtension || Path.IsPathRooted(source)) {
                if (File.Exists(source)) {
                    return File.ReadAllText(source);
                } else if (hasSpecExtension || Path.IsPathRooted(source)) {
                    // For example, "specs/api.yaml" that does not exist throws here instead of
                    // being handed to the parser as YAML text.
                    throw new FileNotFoundException($"OpenAPI file not found: {source}", source);
                }
            }
            // A path-like string is read only when it has no brace or double quote (characters
            // inline JSON would contain) and the file exists. For example, a missing "./spec"
            // falls through and is parsed as content.
            if (source.Contains(Path.DirectorySeparatorChar) ||
                source.StartsWith("./") ||
                source.StartsWith("../")) {
                if (!source.Contains("{") && !source.Contains("\"")) {
                    if (File.Exists(source)) {
                        return File.ReadAllText(source);
                    }
                }
            }
            return source;
        }
        public static ApiDescription ParseContent(string openApiContent) {
            return ParseContent(openApiContent, false);
        }
        /// <summary>
        /// The container is built without options. Strictness reaches the reader through the
        /// argument, and Enabled is set on whatever FilterOptions the container resolves.
        /// </summary>
        public static ApiDescription ParseContent(string openApiContent, bool strictValidation) {
            if (string.IsNullOrEmpty(openApiContent)) {
                throw new ArgumentException("OpenAPI content cannot be null or empty", nameof(openApiContent));
            }
            OpenApiDocument document = ReadDocument(openApiContent, strictValidation);
            ServiceContainer container = CreateContainer();
            container.Resolve<FilterOptions>().Enabled = strictValidation;
            return container.Resolve<IClientFactory>().Generate(document);
        }
        /// <summary>
        /// This skips reading and parsing entirely. The container is created with null options, so
        /// the default registration supplies a new FilterOptions.
        /// </summary>
        public static ApiDescription LoadFromDocument(OpenApiDocument document) {
            if (document == null)
                throw new ArgumentNullException(nameof(document));
            return CreateContainer().Resolve<IClientFactory>().Generate(document);
        }
        /// <summary>
        /// Reader diagnostics throw only in strict mode. Otherwise the document is returned even if
        /// the reader reported errors. The catch filters let the strict-mode
        /// InvalidOperationException and the NotSupportedException pass through unchanged. Any
        /// other exception, including a FormatException whose message does not match the check, is
        /// wrapped in an InvalidOperationException.
        /// </summary>
        private static OpenApiDocument ReadDocument(string content, bool strict = false) {
            try {
                OpenApiDiagnostic diagnostic;
                OpenApiStringReader openApiStringReader = new OpenApiStringReader(null);
                Microsoft.OpenApi.Models.OpenApiDocument result = openApiStringReader.Read(content, out diagnostic);
                if (diagnostic.Errors.Any() && strict) {
                    string errors = string.Join("; ", diagnostic.Errors.Select(error => error.Message));
                    throw new InvalidOperationException("OpenAPI document parsing failed: " + errors);
                }
                return result;
            } catch (FormatException formatException) when (formatException.Message.Contains("was not recognized as a valid Boolean")) {
                throw new NotSupportedException("OpenAPI 3.1 is not yet supported. The document appears to use OpenAPI 3.1 syntax (e.g., exclusiveMaximum/exclusiveMinimum as numbers instead of booleans). Please use OpenAPI 3.0 format.", formatException);
            } catch (Exception exception) when (!(exception is InvalidOperationException) && !(exception is NotSupportedException)) {
                throw new InvalidOperationException("Failed to parse OpenAPI content: " + exception.Message, exception);
            }
        }

        /// <summary>
        /// The source is read as the other overload reads it; options must be non-null, and drive
        /// both strict reading and the container registration.
        /// </summary>
        internal static ApiDescription LoadFromSource(string source, FilterOptions options) {
            OpenApiDocument document = ReadDocument(ReadSource(source), options.Enabled);
            // With the default registration, passing options here makes every FilterOptions
            // resolve return this same instance.
            return CreateContainer(options).Resolve<IClientFactory>().Generate(document);
        }
    }
}
