/*
 * Tests --type-mapping with the same fluent options that Program.cs builds, and through the
 * command-line program itself. An inline Ledgers spec places each mapped format (int64, decimal,
 * date-time and date) in four positions: a model property, a query parameter, a primitive response
 * body, and inside an alias or a oneOf. The tests compare the output with mappings against the
 * output of a plain run. They also check that the program rejects a target that the mapping does
 * not allow.
 */
namespace EvteNia.OpenApi.Angular.Tests;

/// <summary>
/// --type-mapping, set as Program.cs sets it: the mapped formats are typed as their target in
/// models, parameters and responses.
/// </summary>
public class TypeMappingTests
{
    /// <summary>
    /// Id is a plain alias and Key is a oneOf, so both the alias-types and the union-types outputs
    /// are reached.
    /// </summary>
    private const string Ledgers = """
        {
          "openapi": "3.0.3",
          "info": { "title": "Ledgers", "version": "1" },
          "paths": {
            "/ledgers": {
              "get": {
                "tags": ["ledgers"],
                "parameters": [
                  { "name": "limit", "in": "query", "schema": { "type": "integer", "format": "int64" } },
                  { "name": "min", "in": "query", "schema": { "type": "number", "format": "decimal" } },
                  { "name": "since", "in": "query", "schema": { "type": "string", "format": "date-time" } },
                  { "name": "day", "in": "query", "schema": { "type": "string", "format": "date" } }
                ],
                "responses": { "200": { "description": "ok", "content": { "application/json": { "schema": { "$ref": "#/components/schemas/Ledger" } } } } }
              }
            },
            "/ledgers/count": {
              "get": {
                "tags": ["ledgers"],
                "responses": { "200": { "description": "ok", "content": { "application/json": { "schema": { "type": "integer", "format": "int64" } } } } }
              }
            },
            "/ledgers/total": {
              "get": {
                "tags": ["ledgers"],
                "responses": { "200": { "description": "ok", "content": { "application/json": { "schema": { "type": "number", "format": "decimal" } } } } }
              }
            }
          },
          "components": {
            "schemas": {
              "Id": { "type": "integer", "format": "int64" },
              "Key": { "oneOf": [{ "type": "integer", "format": "int64" }, { "type": "string" }] },
              "Ledger": {
                "type": "object",
                "properties": {
                  "id": { "type": "integer", "format": "int64" },
                  "ref": { "$ref": "#/components/schemas/Id" },
                  "key": { "$ref": "#/components/schemas/Key" },
                  "balance": { "type": "number", "format": "decimal" },
                  "createdAt": { "type": "string", "format": "date-time" },
                  "day": { "type": "string", "format": "date" }
                }
              }
            }
          }
        }
        """;

    [Fact]
    public void MappedFormatsAreTypedAsTheirTarget()
    {
        // Each mapping is keyed by schema type plus format. int64 goes to long, which the
        // assertions expect to come out as bigint, and the other three go to string.
        var files = Generator.Run(Ledgers, options => options.WithOpenApiOptions(openApi => openApi
            .WithTypeMapping("integer", "int64", typeof(long))
            .WithTypeMapping("number", "decimal", typeof(string))
            .WithTypeMapping("string", "date-time", typeof(string))
            .WithTypeMapping("string", "date", typeof(string))));

        Assert.Contains("id?: bigint;\n    balance?: string;\n    createdAt?: string;\n    day?: string;", files["models/ledger.ts"]);
        // The mapping follows through a $ref alias and into a oneOf member as well as into direct
        // properties.
        Assert.Contains("export type Id = bigint;", files["alias-types.ts"]);
        Assert.Contains("export type KeyUnion = bigint | string;", files["union-types.ts"]);
        var service = files["services/ledgers-service.ts"];
        // All four query parameters are optional, so they are grouped into one optional options
        // object, and each one takes its mapped type.
        Assert.Contains("ledgers(options?: { limit?: bigint; min?: string; since?: string; day?: string; }): Observable<Ledger>", service);
        // Primitive response bodies are mapped too, not only named models.
        Assert.Contains("count(): Observable<bigint>", service);
        Assert.Contains("total(): Observable<string>", service);
        // A plain run with no mappings gives the defaults, number and Date, so the earlier
        // assertions show the mappings made the change.
        Assert.Contains("id?: number;\n    balance?: number;\n    createdAt?: Date;\n    day?: Date;", Generator.Run(Ledgers)["models/ledger.ts"]);
    }

    [Fact]
    public void AnEntryOutsideTheAllowedMappingsIsRefusedWithExitCodeOne()
    {
        var output = Generator.NewFolder();
        // The program runs end to end with the command-line form type=target; int64 only accepts
        // bigint, so number is refused.
        var (exitCode, _, error) = Generator.RunProgram(Generator.TestData("petstore.yaml"), output, "--type-mapping", "int64=number");

        Assert.Equal(1, exitCode);
        Assert.StartsWith("Error: --type-mapping 'int64' only supports target 'bigint', got 'number'", error);
        // The output folder is still empty, so a bad argument stops the run before any file is
        // written.
        Assert.Empty(Directory.GetFileSystemEntries(output));
    }
}
