/*
 * Runs petstore.yaml through Generator.Run with one library option set per test: a header filter,
 * per-status error handling, a method-naming rule, naming transformers, write modes and directory
 * cleaning, and verbose logging. Each test checks the written file names and text snippets. The
 * write-mode and logging tests run the generator twice into one folder and edit files in between,
 * so the second run meets existing files.
 */
using App.Reflection.Proxies;
using EvteNia.TypeScript.Options.Fluent;

namespace EvteNia.OpenApi.Angular.Tests;

/// <summary>
/// Library calls that Setup offers and the program does not make.
/// </summary>
public class LibraryOptionTests
{
    private static readonly string Petstore = Generator.TestData("petstore.yaml");

    [Fact]
    public void HeaderFilterLeavesRejectedHeadersOutOfTheMethods()
    {
        var offered = new List<string>();
        // The filter records every header it is offered and rejects each one.
        var files = Generator.Run(Petstore, options => options.WithOpenApiOptions(openApi => openApi.WithHeaderFilter(header =>
        {
            offered.Add($"{header.ServiceTag} {header.ResolveTypeName} {header.ToDisplayString} {header.HeaderName} {header.IsRequired}");
            return false;
        })));

        // Petstore has a single header, the optional X-Request-Id of listPets, so the filter is
        // called once, with the tag Pets.
        Assert.Equal(new[] { "Pets GET listPets X-Request-Id False" }, offered);
        var pets = files["services/pets-service.ts"];
        Assert.Contains("listPets(limit?: number, status?: PetStatus): Observable<Array<Pet>> {", pets);
        // With no headers left, the request options carry only the query parameters.
        Assert.Contains("{ params: this.createParams(paramObj) }", pets);
        Assert.DoesNotContain("X-Request-Id", pets);
    }

    [Fact]
    public void ErrorHandlingStatusCodesGetTheirOwnBehavior()
    {
        var files = Generator.Run(Petstore, options => options.WithAngularOptions(angular =>
            angular.WithErrorHandling(errors => errors.ReturnNullFor(409, 404).ReturnErrorFor(422).ThrowFor(500))));

        var baseService = files["services/base-api-service.ts"];
        Assert.Contains("const nullStatusCodes = [404, 409];\n      if (nullStatusCodes.includes(error.status)) {\n        return of(null as T | null);", baseService);
        Assert.Contains("const errorStatusCodes = [422];\n      if (errorStatusCodes.includes(error.status)) {\n        return of(error.error as T);", baseService);
        Assert.Contains("const throwStatusCodes = [500];\n      if (throwStatusCodes.includes(error.status)) {\n        return throwError(() => error);", baseService);
        Assert.Contains("// Default: 4xx returns null, 5xx throws", baseService);
    }

    [Fact]
    public void MethodNameRuleNamesTheMethods()
    {
        // The rule names each method by its lowercased HTTP method, so the two GET operations in
        // the pets service become get and get2.
        var files = Generator.Run(Petstore, options => options.WithAngularOptions(angular =>
            angular.WithMethodNames(tree => tree.GetCurrentOperation.GetHttpMethod.ToString().ToLowerInvariant())));

        var pets = files["services/pets-service.ts"];
        Assert.Contains("  get(limit?: number, status?: PetStatus, xRequestId?: string): Observable<Array<Pet>> {", pets);
        Assert.Contains("  post(body: NewPet): Observable<Pet> {", pets);
        Assert.Contains("  get2(petId: number): Observable<Pet> {", pets);
        Assert.Contains("  delete(petId: number): Observable<void> {", pets);
    }

    [Fact]
    public void NamingTransformersRenameTypesFoldersAndFiles()
    {
        // Each transformer gets a context and returns the new name: types get a Dto suffix, paths
        // an api/ prefix, and file names a .model part before .ts.
        var files = Generator.Run(Petstore, options => options.WithNaming(naming => naming
            .Types(context => context.TypeName + "Dto")
            .Paths(context => "api/" + context.Path)
            .FileNames(context => context.FileName + ".model")));

        Assert.Equal("export interface CatDto {\n    meows?: boolean;\n}\n", files["api/models/cat-dto.model.ts"]);
        // The enum file keeps its .enum.ts ending and gets no .model part.
        Assert.Contains("export enum PetStatusDto {", files["api/models/pet-status-dto.enum.ts"]);
        Assert.Contains("import { NewPetDto } from './new-pet-dto.model';\n\nexport interface PetDto extends NewPetDto {", files["api/models/pet-dto.model.ts"]);
        // union-types.ts stays at the root and imports from the prefixed folder.
        Assert.Contains("import { CatDto } from './api/models/cat-dto.model';", files["union-types.ts"]);
        var pets = files["api/services/pets-service-dto.model.ts"];
        // Service classes are renamed as types too, so PetsService becomes PetsServiceDto in
        // pets-service-dto.model.ts.
        Assert.Contains("import { BaseApiServiceDto } from './base-api-service-dto.model';", pets);
        Assert.Contains("import { PetDto } from '../models/pet-dto.model';", pets);
        Assert.Contains("listPets(limit?: number, status?: PetStatusDto, xRequestId?: string): Observable<Array<PetDto>> {", pets);
    }

    [Fact]
    public void WriteModesChooseWhichExistingFilesAreRewritten()
    {
        // Reports which of two edited files keep their edit: pet.ts gets a blank line, which leaves
        // the model as it was, and cat.ts a new declaration, which changes it.
        (bool Pet, bool Cat) KeptEdits(Action<IFileManagementBuilder> fileManagement)
        {
            var output = Generator.NewFolder();
            Generator.Run(Petstore, output: output);
            File.AppendAllText(Path.Combine(output, "models", "pet.ts"), " \n");
            File.AppendAllText(Path.Combine(output, "models", "cat.ts"), "export type Edited = 1;\n");
            // dog.ts is deleted, so each mode has to write it again.
            File.Delete(Path.Combine(output, "models", "dog.ts"));
            var files = Generator.Run(Petstore, options => options.WithFileManagement(fileManagement), output);
            Assert.Contains("models/dog.ts", files.Keys);
            return (files["models/pet.ts"].EndsWith(" \n"), files["models/cat.ts"].Contains("Edited"));
        }

        // AlwaysOverwrite rewrites both files, OnlyWhenModelChanged and UpdateOnly keep only the
        // blank-line edit, and OnlyWhenNew keeps both.
        Assert.Equal((false, false), KeptEdits(fm => fm.AlwaysOverwrite()));
        Assert.Equal((true, false), KeptEdits(fm => fm.OnlyWhenModelChanged()));
        Assert.Equal((true, true), KeptEdits(fm => fm.OnlyWhenNew()));
        Assert.Equal((true, false), KeptEdits(fm => fm.WriteMode(OutputCasing.UpdateOnly)));

        var cleaned = Generator.NewFolder();
        Directory.CreateDirectory(Path.Combine(cleaned, "models"));
        File.WriteAllText(Path.Combine(cleaned, "models", "stale.ts"), "x");
        File.WriteAllText(Path.Combine(cleaned, "stale.ts"), "x");
        // CleanDirectories("models") removes stale files only under models; stale.ts at the root
        // survives.
        var keys = Generator.Run(Petstore, options => options.WithFileManagement(fm => fm.CleanDirectories("models")), cleaned).Keys;
        Assert.DoesNotContain("models/stale.ts", keys);
        Assert.Contains("stale.ts", keys);
    }

    [Fact]
    public void VerboseLoggingSendsEachFileToTheLogger()
    {
        var output = Generator.NewFolder();
        var quiet = new List<string>();
        // A first run that is not verbose logs no line naming the output folder.
        Generator.Run(Petstore, options => options.WithDiagnostics(d => d.WithLogger(quiet.Add)), output);
        File.AppendAllText(Path.Combine(output, "models", "cat.ts"), "export type Edited = 1;\n");
        File.Delete(Path.Combine(output, "models", "dog.ts"));
        File.WriteAllText(Path.Combine(output, "stale.ts"), "x");

        var lines = new List<string>();
        // The second run meets a changed cat.ts, a missing dog.ts, an unchanged pet.ts and a stray
        // stale.ts, so verbose logging reports one of each action.
        Generator.Run(Petstore, options => options
            .WithDiagnostics(d => d.WithLogger(lines.Add).EnableVerboseLogging())
            .WithFileManagement(fm => fm.CleanDestination().OnlyWhenModelChanged()), output);

        Assert.DoesNotContain(quiet, line => line.Contains(output));
        // Each verbose line is "INFO: ", then the action, then the full file path.
        Assert.Contains("INFO: Created " + Path.Combine(output, "models", "dog.ts"), lines);
        Assert.Contains("INFO: Updated " + Path.Combine(output, "models", "cat.ts"), lines);
        Assert.Contains("INFO: Skipped " + Path.Combine(output, "models", "pet.ts"), lines);
        Assert.Contains("INFO: Deleted file " + Path.Combine(output, "stale.ts"), lines);
    }
}
