namespace App.Contracts
{
    /// <summary>
    /// Mutable pair of scan switches; both default to false.
    /// </summary>
    internal class ScanFlags
    {
        private bool recursive;
        private bool verbose;


        public bool Recursive
        {
            get
            {
                return recursive;
            }
            set
            {
                recursive = value;
            }
        }


        public bool Verbose
        {
            get
            {
                return verbose;
            }
            set
            {
                verbose = value;
            }
        }
    }
}
