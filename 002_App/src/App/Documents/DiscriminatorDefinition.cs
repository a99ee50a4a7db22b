using System.Collections.Generic;

namespace App.Documents
{
    /// <summary>
    /// PropertyName starts null and Mapping starts empty, so Mapping is null only after it is set
    /// to null.
    /// </summary>
    internal class DiscriminatorDefinition
    {
        private string label;
        private Dictionary<string, string> attributes = new Dictionary<string, string>();

        public string PropertyName
        {
            get
            {
                return label;
            }
            set
            {
                label = value;
            }
        }

        public Dictionary<string, string> Mapping
        {
            get
            {
                return attributes;
            }
            set
            {
                attributes = value;
            }
        }
    }
}
