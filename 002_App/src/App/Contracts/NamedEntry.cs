/*
 * Holds one string given at construction and returns it unchanged through the read-only Name.
 */
namespace App.Contracts
{
    internal class NamedEntry
    {
        private readonly string m_Content;

        public string Name
        {
            get { return m_Content; }
        }

        public NamedEntry(string content)
        {
            m_Content = content;
        }
    }
}
