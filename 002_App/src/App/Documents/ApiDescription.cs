/*
 * Holds the two lists that IClientFactory.Generate returns to the loader: schema type entries
 * (PathEntry) and operation contexts. Both lists start empty. Each setter stores the given list
 * reference as is, so passing null leaves that list null.
 */
using System.Collections.Generic;
using App.OpenApi;

namespace App.Documents {
    internal class ApiDescription {
        public System.Collections.Generic.List<PathEntry> Paths() {
            return this.paths;
        }

        public void Operations(System.Collections.Generic.List<PathEntry> value) {
            this.paths = value;
        }

        public System.Collections.Generic.List<OperationContext> Operations() {
            return this.operations;
        }

        public void Operations(System.Collections.Generic.List<OperationContext> value) {
            this.operations = value;
        }

        private System.Collections.Generic.List<PathEntry> paths = new System.Collections.Generic.List<PathEntry>();
        private System.Collections.Generic.List<OperationContext> operations = new System.Collections.Generic.List<OperationContext>();
    }
}
