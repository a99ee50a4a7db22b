namespace App.Contracts
{
    /// <summary>
    /// Mutable pair of scan switches; both default to false.
    /// </summary>
    internal class ScanFlags
    {
        private bool recursive;
        private bool verbose;


        public bool Recursive()
        {
            return recursive;
        }

        public void Recursive(bool value)
        {
            recursive = value;
        }


        public bool Verbose()
        {
            return verbose;
        }

        public void Verbose(bool value)
        {
            verbose = value;
        }
    }
}
