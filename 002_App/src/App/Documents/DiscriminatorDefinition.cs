using System.Collections.Generic;

namespace App.Documents
{
    /// <summary>
    /// Label starts null and attributes start empty, so GetAttributes returns null only after
    /// SetAttributes(null).
    /// </summary>
    internal class DiscriminatorDefinition
    {
        private string label;
        private Dictionary<string, string> attributes = new Dictionary<string, string>();

        public string GetLabel()
        {
            return label;
        }

        public void SetLabel(string value)
        {
            label = value;
        }

        public Dictionary<string, string> GetAttributes()
        {
            return attributes;
        }

        public void SetAttributes(Dictionary<string, string> value)
        {
            attributes = value;
        }
    }
}
