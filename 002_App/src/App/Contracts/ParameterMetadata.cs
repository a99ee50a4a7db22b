using System;
using System.Reflection;

namespace App.Contracts
{
    /// <summary>
    /// A constructor parameter of a generated type, with the decorators written before it.
    /// </summary>
    internal class ParameterMetadata : ParameterInfo
    {
        private readonly Type parameterType;
        private readonly string name;

        public ParameterMetadata(Type parameterType, string name, string[] modifiers)
        {
            this.parameterType = parameterType;
            this.name = name;
            Modifiers = modifiers;
        }

        public override Type ParameterType => parameterType;

        public override string Name => name;

        public string[] Modifiers { get; }
    }
}
