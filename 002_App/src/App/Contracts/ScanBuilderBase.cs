namespace App.Contracts
{
    /// <summary>
    /// Base for generation runners. Holds the options and shares them through BuiltInTypeMappings once
    /// constructed.
    /// </summary>
    internal abstract class ScanBuilderBase
    {
        private readonly App.Sync.GenerationOptions options;

        internal App.Sync.GenerationOptions Builder()
        {
            return options;
        }

        internal ScanBuilderBase(App.Sync.GenerationOptions
            options)
        {
            this.options = options;
            // Runs on every construction, so the most recently built runner's options replace any
            // provider set before.
            BuiltInTypeMappings.SetProvider(options);
        }
    }
}
