using System.Net;
using App.Documents;

namespace EvteNia.OpenApi.Angular.Tests;

public class DefaultGenerationTests
{
    [Fact]
    public void WritesModelsAndOneServicePerTag()
    {
        var files = Generator.Run(Generator.TestData("petstore.yaml"));

        Assert.Equal(new[]
        {
            "models/cat.ts", "models/category.ts", "models/dog.ts", "models/items-item-withpet-id.ts", "models/new-pet.ts", "models/order.ts",
            "models/pet-status.enum.ts", "models/pet.ts", "services/base-api-service.ts",
            "services/injection-tokens.ts", "services/orders-service.ts", "services/pets-service.ts", "union-types.ts",
        }, files.Keys.Order());
        Assert.Contains("export interface Pet extends NewPet {", files["models/pet.ts"]);
        Assert.Contains("import { NewPet } from './new-pet';", files["models/pet.ts"]);
        Assert.Contains("export const BASE_URL = new InjectionToken<string>('BASE_URL');", files["services/injection-tokens.ts"]);
        var pets = files["services/pets-service.ts"];
        Assert.Contains("export class PetsService extends BaseApiService {", pets);
        Assert.Contains("import { Pet } from '../models/pet';", pets);
        Assert.Contains("listPets(limit?: number, status?: PetStatus, xRequestId?: string): Observable<Array<Pet>> {", pets);
        Assert.Contains("if (typeof limit !== 'undefined') paramObj['limit'] = limit;", pets);
        Assert.Contains("'X-Request-Id': String(xRequestId)", pets);
        Assert.Contains("createPet(body: NewPet): Observable<Pet> {", pets);
        Assert.Contains("this.buildUrl(`/pets/${petId}`)", pets);
        Assert.Contains("deletePet(petId: number): Observable<void> {", pets);
        Assert.Contains("this.http.put<Order>(", files["services/orders-service.ts"]);
    }

    [Fact]
    public void ReadsTheDocumentFromItsTextAndFromAUrl()
    {
        var path = Generator.TestData("petstore.yaml");
        var expected = Generator.Run(path);

        Assert.Equal(expected, Generator.Run(File.ReadAllText(path)));

        using var listener = new HttpListener();
        var port = 0;
        for (var attempt = 0; port == 0; attempt++)
        {
            var candidate = Random.Shared.Next(20000, 60000);
            try
            {
                listener.Prefixes.Add($"http://localhost:{candidate}/");
                listener.Start();
                port = candidate;
            }
            catch (HttpListenerException) when (attempt < 10)
            {
                listener.Prefixes.Clear();
            }
        }
        var serve = Task.Run(() =>
        {
            var context = listener.GetContext();
            var body = File.ReadAllBytes(path);
            context.Response.OutputStream.Write(body);
            context.Response.Close();
        });
        Assert.Equal(expected, Generator.Run($"http://localhost:{port}/petstore.yaml"));
        serve.Wait();
    }

    [Fact]
    public void AMissingFileIsRefusedWithExitCodeOne()
    {
        var output = Generator.NewFolder();
        var (exitCode, _, error) = Generator.RunProgram("missing.yaml", output);

        Assert.Equal(1, exitCode);
        Assert.StartsWith("Error: OpenAPI file not found: missing.yaml", error);
        Assert.Empty(Directory.GetFileSystemEntries(output));
    }

    [Fact]
    public void TheSourceIsAFileByItsExtensionOrRootAndOtherwiseText()
    {
        Assert.Throws<FileNotFoundException>(() => OpenApiDocumentLoader.LoadFromSource("specs/absent.json"));
        Assert.Throws<FileNotFoundException>(() => OpenApiDocumentLoader.LoadFromSource(Path.Combine(Path.GetTempPath(), "absent-spec")));
        Assert.Throws<ArgumentException>(() => OpenApiDocumentLoader.LoadFromSource(""));

        var text = "{\"openapi\":\"3.0.1\",\"info\":{\"title\":\"T\",\"version\":\"1\"},\"paths\":{\"/a\":{\"get\":{\"responses\":{\"200\":{\"description\":\"ok\"}}}}}}";
        Assert.Single(OpenApiDocumentLoader.LoadFromSource(text).Operations());
        var error = Assert.Throws<InvalidOperationException>(() => OpenApiDocumentLoader.LoadFromSource("openapi: 3.0.1\ncomponents: { schemas: { N: { type: integer, minimum: x } } }"));
        Assert.StartsWith("Failed to parse OpenAPI content", error.Message);
    }

    [Fact]
    public void OperationsAreNamedAndGroupedByTheirFirstTag()
    {
        var files = Generator.Run("""
            openapi: 3.0.3
            info: { title: N, version: "1" }
            paths:
              /things:
                get: { tags: [Things, Other], operationId: Things_List, responses: { '200': { description: ok } } }
                post: { tags: [other], operationId: create-thing, responses: { '200': { description: ok } } }
              /things/{id}:
                put:
                  tags: [Things]
                  operationId: Things_List
                  parameters: [ { name: id, in: path, required: true, schema: { type: integer } } ]
                  responses: { '200': { description: ok } }
              /untagged:
                get: { operationId: ping, responses: { '200': { description: ok } } }
                post: { operationId: 取得, responses: { '200': { description: ok } } }
            """);

        var things = files["services/things-service.ts"];
        Assert.Contains("  list(): Observable<void> {", things);
        Assert.Contains("  list2(id: number): Observable<void> {", things);
        Assert.Contains("export class OtherService", files["services/other-service.ts"]);
        Assert.Contains("  createThing(): Observable<void> {", files["services/other-service.ts"]);
        Assert.DoesNotContain("list", files["services/other-service.ts"]);
        Assert.Contains("  ping(): Observable<void> {", files["services/default-service.ts"]);
        Assert.Contains("  execute(): Observable<void> {", files["services/default-service.ts"]);
    }

    [Fact]
    public void SchemaKindsBecomeTypeScriptTypes()
    {
        var files = Generator.Run("""
            openapi: 3.0.3
            info: { title: K, version: "1" }
            paths:
              /k:
                get:
                  tags: [K]
                  operationId: getK
                  parameters:
                    - { in: query, name: size, required: true, schema: { $ref: '#/components/schemas/Long' } }
                  responses:
                    '200': { description: ok, content: { application/json: { schema: { $ref: '#/components/schemas/Holder' } } } }
              /size:
                get:
                  tags: [K]
                  operationId: getSize
                  responses:
                    '200': { description: ok, content: { application/json: { schema: { $ref: '#/components/schemas/Long' } } } }
              /rows:
                get:
                  tags: [K]
                  responses:
                    '200': { description: ok, content: { application/json: { schema: { type: array, items: { type: object, properties: { id: { type: integer }, label: { type: string } } } } } } }
              /picks:
                get:
                  tags: [K]
                  operationId: listPicks
                  responses:
                    '200': { description: ok, content: { application/json: { schema: { type: array, items: { $ref: '#/components/schemas/Pick' } } } } }
            components:
              schemas:
                Level: { type: integer, enum: [1, 2] }
                Color: { type: string, enum: [red, dark-blue] }
                A: { type: object, properties: { a: { type: string } } }
                B: { type: object, properties: { b: { type: number } } }
                Code: { type: integer, format: int64 }
                Long: { type: integer }
                Meta: { type: object }
                Pick: { oneOf: [ { $ref: '#/components/schemas/B' }, { $ref: '#/components/schemas/A' } ] }
                Key: { oneOf: [ { type: integer, format: int64 }, { type: string, format: uuid } ] }
                Holder:
                  type: object
                  required: [id]
                  properties:
                    id: { type: string }
                    nick: { type: string, nullable: true }
                    level: { $ref: '#/components/schemas/Level' }
                    colors: { type: array, items: { $ref: '#/components/schemas/Color' } }
                    labels: { type: object, additionalProperties: { type: integer } }
                    at: { type: string, format: date-time }
                    either: { oneOf: [ { $ref: '#/components/schemas/A' }, { $ref: '#/components/schemas/B' } ] }
                    code: { $ref: '#/components/schemas/Code' }
                    meta: { type: object }
                    anything: {}
                    size: { $ref: '#/components/schemas/Long' }
                    info: { $ref: '#/components/schemas/Meta' }
                    tags: { type: array, items: {} }
                    key: { $ref: '#/components/schemas/Key' }
            """);

        Assert.Equal("""
            export enum Level {
                Value0 = 1,
                Value1 = 2
            }
            """, files["models/level.enum.ts"].Trim());
        Assert.Contains("DarkBlue = \"dark-blue\"", files["models/color.enum.ts"]);
        var holder = files["models/holder.ts"];
        Assert.Contains("    id: string;", holder);
        Assert.Contains("    nick?: string | null;", holder);
        Assert.Contains("    level?: Level;", holder);
        Assert.Contains("    colors?: Array<Color>;", holder);
        Assert.Contains("    labels?: Record<string, number>;", holder);
        Assert.Contains("    at?: Date;", holder);
        Assert.Contains("    either?: EitherUnion;", holder);
        Assert.Contains("export type EitherUnion = A | B;", files["union-types.ts"]);
        var row = files["models/rows-get-success-response-item.ts"];
        Assert.Contains("    id?: number;", row);
        Assert.Contains("    label?: string;", row);
        Assert.Contains("    code?: Code;", holder);
        Assert.Contains("export type Code = number;", files["alias-types.ts"]);
        Assert.Contains("    meta?: unknown;", holder);
        Assert.Contains("    anything?: unknown;", holder);
        Assert.Contains("    size?: number;", holder);
        Assert.DoesNotContain("Long", files["alias-types.ts"]);
        Assert.Contains("getK(size: number): Observable<Holder> {", files["services/k-service.ts"]);
        Assert.Contains("getSize(): Observable<number> {", files["services/k-service.ts"]);
        Assert.Contains("    info?: unknown;", holder);
        Assert.False(files.ContainsKey("models/meta.ts"));
        Assert.Contains("    tags?: Array<unknown>;", holder);
        Assert.Contains("    key?: KeyUnion;", holder);
        Assert.Contains("export type KeyUnion = number | string;", files["union-types.ts"]);
        Assert.Equal("export type Code = number;", files["alias-types.ts"].Trim());
        Assert.Contains("listPicks(): Observable<Array<PickUnion>> {", files["services/k-service.ts"]);
        Assert.Contains("import { PickUnion } from '../union-types';", files["services/k-service.ts"]);
    }

    [Fact]
    public void CommonSchemaShapesGetTheirOwnTypes()
    {
        var path = Generator.TestData("shapes.yaml");
        var files = Generator.Run(path);

        var person = files["models/person.ts"];
        Assert.Contains("    address?: AddressWithstreet;\n    parts?: Array<PartsItemWithname>;\n    born?: Date | null;\n    day?: Date | null;\n"
            + "    shapes?: ShapeUnion[];\n    notes?: { [key: string]: PersonNotesValueArrayType };", person);
        Assert.Contains("    extra?: unknown | null;\n    extras?: unknown[] | null;", person);
        Assert.Contains("    name?: string;", files["models/parts-item-withname.ts"]);
        Assert.Contains("    address?: AddressWithvatNumber;", files["models/company.ts"]);
        Assert.Contains("    vatNumber?: string;\n    country?: string;", files["models/address-withvat-number.ts"]);
        var dictionaries = files["dictionary-types.ts"];
        Assert.Contains("import { Code } from './alias-types';\nimport { Count } from './models/count';", dictionaries);
        Assert.Contains("export type CountMap = Record<string, Count>;", dictionaries);
        Assert.Contains("export type CodeMap = Record<string, Code>;", dictionaries);
        var service = files["services/people-service.ts"];
        Assert.Contains("getTallies(): Observable<Record<string, Count>>", service);
        Assert.Contains("import { Code } from '../alias-types';", service);
        Assert.Contains("getCodes(): Observable<Record<string, Code>>", service);
        Assert.Contains("    at?: Date;\n    day?: Date;", files["models/events-get-success-response-item.ts"]);
        Assert.Contains("getEvent(id: string): Observable<Schema> {", service);
        Assert.Contains("    title?: string;", files["models/schema.ts"]);
        var unions = files["union-types.ts"];
        Assert.Contains("export type ListsUnion = Array<string> | Array<number>;", unions);
        Assert.Contains("export type GroupsUnion = Array<Square> | Array<Circle>;", unions);
        Assert.Contains("    lists?: CompanyListsUnion;", files["models/company.ts"]);
        Assert.Contains("export type CompanyListsUnion = Square | Circle;", unions);
        Assert.DoesNotContain("Circular reference", unions);
        Assert.Contains("export interface Sized extends Circle {\n    side?: string;", files["models/sized.ts"]);

        var mapped = Generator.Run(path, options => options.WithOpenApiOptions(openApi => openApi
            .WithTypeMapping("string", "date-time", typeof(string))
            .WithTypeMapping("string", "date", typeof(string))));
        Assert.Contains("    born?: string | null;\n    day?: string | null;", mapped["models/person.ts"]);
        Assert.Contains("    at?: string;\n    day?: string;", mapped["models/events-get-success-response-item.ts"]);
    }
}
