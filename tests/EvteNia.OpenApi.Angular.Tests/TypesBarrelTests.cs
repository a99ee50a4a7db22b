/*
 * Tests the types barrel together with clean-destination. A stale file is seeded into the output
 * folder first, and the generated index files are compared exactly.
 */
namespace EvteNia.OpenApi.Angular.Tests;

/// <summary>
/// --types-barrel, set as Program.cs sets it.
/// </summary>
public class TypesBarrelTests
{
    [Fact]
    public void BarrelsExportEachFolderAndCleanKeepsThem()
    {
        var output = Generator.NewFolder();
        // A file the generator would never produce, used to show that cleaning removes old output.
        File.WriteAllText(Path.Combine(output, "stale.ts"), "x");

        var files = Generator.Run(Generator.TestData("petstore.yaml"), options =>
        {
            options.WithTypeScriptOptions(ts => ts.WithTypesBarrel());
            options.WithFileManagement(fm => fm.CleanDestination());
        }, output);

        // The root barrel re-exports each folder, and the entries appear in alphabetical order.
        Assert.Equal("export * from './models';\nexport * from './services';\nexport * from './union-types';\n", files["index.ts"]);
        // The model barrel lists kebab-case file names in sorted order, including the .enum suffix
        // for the enum file.
        Assert.Equal("export * from './cat';\nexport * from './category';\nexport * from './dog';\nexport * from './items-item-withpet-id';\n"
            + "export * from './new-pet';\n"
            + "export * from './order';\nexport * from './pet';\nexport * from './pet-status.enum';\n", files["models/index.ts"]);
        Assert.Equal("export * from './base-api-service';\nexport * from './injection-tokens';\nexport * from './orders-service';\n"
            + "export * from './pets-service';\n", files["services/index.ts"]);
        // The result keys list every file in the output folder, so the seeded file's absence shows
        // that cleaning removed it.
        Assert.DoesNotContain("stale.ts", files.Keys);
    }
}
