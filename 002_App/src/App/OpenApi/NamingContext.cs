/*
 * Mutable holder for the type, file and path names given to naming transformer delegates.
 */
using EvteNia.TypeScript.Options.Fluent;

namespace App.OpenApi
{
    internal class NamingContext : INamingContext
    {
        public string TypeName { get; set; }
        public string FileName { get; set; }
        public string Path { get; set; }
    }
}
