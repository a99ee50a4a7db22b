using System;
using App.Contracts;
using EvteNia.TypeScript.Options.Fluent;

namespace App.OpenApi
{
    /// <summary>
    /// Every method appends to a rule list instead of replacing it, so repeated calls stack
    /// transformers in the order they were added.
    /// </summary>
    internal class NamingBuilder : INamingBuilder
    {
        private readonly IEngineOptions _configuration;

        public NamingBuilder(IEngineOptions configuration) => _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));

        /// <summary>
        /// Add a transformer for type and enum names.
        /// Accepts a delegate that receives the naming context.
        /// <example>
        /// Example: 
        /// <code>
        /// builder.Types(c => $"{char.ToUpperInvariant(c.TypeName[0])}{c.TypeName[1..]}");
        /// </code>
        /// </example>
        /// </summary>
        public INamingBuilder Types(Func<INamingContext, string> transformer)
        {
            // A null transformer is refused at once rather than being stored and failing later
            // when the rules run.
            if (transformer == null) throw new ArgumentNullException(nameof(transformer));
            _configuration.NameRules.Add(transformer);
            return this;
        }

        /// <summary>
        /// Add a transformer for endpoint or controller names.
        /// Accepts a delegate that receives the naming context.
        /// <example>
        /// Example: 
        /// <code>
        /// options.Paths(p => $"{p.Path.Replace("/", "-").Trim('-')}.service");
        /// </code>
        /// </example>
        /// </summary>
        public INamingBuilder Paths(Func<INamingContext, string> transformer)
        {
            if (transformer == null) throw new ArgumentNullException(nameof(transformer));
            // Path transformers go into the TypeNameRules list, not the list that Types uses.
            _configuration.TypeNameRules.Add(transformer);
            return this;
        }

        /// <summary>
        /// Add a transformer for file names.
        /// Accepts a delegate that receives the naming context.
        /// <example>
        /// Example:  
        /// <code>
        /// builder.FileNames(c =>  $"{char.ToUpperInvariant(c.FileName[0])}{c.FileName[1..]}");
        /// </code>
        /// </example>
        /// </summary>
        public INamingBuilder FileNames(Func<INamingContext, string> transformer)
        {
            if (transformer == null) throw new ArgumentNullException(nameof(transformer));
            // File name transformers go into MemberNameRules, so they are kept apart from the type
            // and path rules.
            _configuration.MemberNameRules.Add(transformer);
            return this;
        }
    }
}
