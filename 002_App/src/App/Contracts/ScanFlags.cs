namespace App.Contracts
{
    /// <summary>
    /// Whether a produced file is written and whether it already existed; both default to false.
    /// </summary>
    internal class ScanFlags
    {
        private bool fileExists;
        private bool shouldWrite;


        public bool FileExists
        {
            get
            {
                return fileExists;
            }
            set
            {
                fileExists = value;
            }
        }


        public bool ShouldWrite
        {
            get
            {
                return shouldWrite;
            }
            set
            {
                shouldWrite = value;
            }
        }
    }
}
