/*
 * Adds a full file path to NamedEntry's string; both are fixed at construction and exposed
 * read-only.
 */
using App.Contracts;

namespace App.Sync
{
    internal class PathEntry : NamedEntry
    {
        private readonly string m_FullFileName;

        public string Path
        {
            get { return m_FullFileName; }
        }

        public PathEntry(string content, string pathWithFileName) : base(content)
        {
            m_FullFileName = pathWithFileName;
        }
    }
}
