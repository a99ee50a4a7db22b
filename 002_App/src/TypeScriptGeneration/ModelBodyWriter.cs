using System.Collections.Generic;
using Abstractions;
using App.Documents;

namespace TypeScriptGeneration
{
    /// <summary>
    /// Writes the properties of every generated interface. It runs after all models, enums,
    /// aliases, unions and dictionary types are registered, so each property can reference them.
    /// </summary>
    internal class ModelBodyWriter : Abstractions.IStartable
    {
        private readonly ComponentsModel _components;
        private readonly IPropertyAssigner _propertyAssigner;

        public ModelBodyWriter(ComponentsModel components, IPropertyAssigner propertyAssigner)
        {
            _components = components;
            _propertyAssigner = propertyAssigner;
        }

        /// <summary>
        /// Only interfaces whose selector was recorded get properties; enums, group parents and
        /// wrapper members have none.
        /// </summary>
        public void Initialize()
        {
            foreach (KeyValuePair<string, ExtractionSelector> entry in _components.Selections)
            {
                if (_components.SourceTypes.TryGetValue(entry.Key, out PathEntry schema))
                {
                    _propertyAssigner.WriteSchema(entry.Value, schema);
                }
            }
        }
    }
}
