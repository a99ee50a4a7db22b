using System.Collections.Generic;

namespace App.Documents {
    /// <summary>
    /// Describes a single parameter-like entry; name and description start empty, tags and most
    /// object fields start null.
    /// </summary>
    internal class PathEntry {
        public string Name {
            get {
                return this.name;
            }
            set {
                this.name = value;
            }
        }

        public string Description {
            get {
                return this.description;
            }
            set {
                this.description = value;
            }
        }

        public SchemaKind Info {
            get {
                return this.info;
            }
            set {
                this.info = value;
            }
        }

        /// <summary>
        /// Null means no location was set.
        /// </summary>
        public ModelKind? Location {
            get {
                return this.location;
            }
            set {
                this.location = value;
            }
        }
        public System.Collections.Generic.List<string> Tags {
            get {
                return this.tags;
            }
            set {
                this.tags = value;
            }
        }

        public bool IsRequired {
            get {
                return this.isRequired;
            }
            set {
                this.isRequired = value;
            }
        }

        public FieldOptions Style {
            get {
                return this.style;
            }
            set {
                this.style = value;
            }
        }

        public ValidationRule Schema {
            get {
                return this.schema;
            }
            set {
                this.schema = value;
            }
        }

        public Document Example {
            get {
                return this.example;
            }
            set {
                this.example = value;
            }
        }

        public ChoiceItem Content {
            get {
                return this.content;
            }
            set {
                this.content = value;
            }
        }

        public TreeNode Links {
            get {
                return this.links;
            }
            set {
                this.links = value;
            }
        }

        public TableLayout Extensions {
            get {
                return this.extensions;
            }
            set {
                this.extensions = value;
            }
        }

        public ValidationRules Encoding {
            get {
                return this.encoding;
            }
            set {
                this.encoding = value;
            }
        }

        public ParameterDefinition Items {
            get {
                return this.items;
            }
            set {
                this.items = value;
            }
        }

        public bool AllowEmptyValue {
            get {
                return this.allowEmptyValue;
            }
            set {
                this.allowEmptyValue = value;
            }
        }

        public HttpMethodKind Security {
            get {
                return this.security;
            }
            set {
                this.security = value;
            }
        }

        public bool AllowReserved {
            get {
                return this.allowReserved;
            }
            set {
                this.allowReserved = value;
            }
        }

        public string Format {
            get {
                return this.format;
            }
            set {
                this.format = value;
            }
        }

        public bool IsExplicit {
            get {
                return this.isExplicit;
            }
            set {
                this.isExplicit = value;
            }
        }

        private string name = string.Empty;
        private string description = string.Empty;
        private SchemaKind info;
        private ModelKind? location;
        /// <summary>
        /// Stays null until Tags is assigned.
        /// </summary>
        private System.Collections.Generic.List<string> tags;
        private bool isRequired;
        private FieldOptions style;
        private ValidationRule schema;
        private Document example;
        private ChoiceItem content;
        private TreeNode links;
        private TableLayout extensions;
        private ValidationRules encoding;
        private ParameterDefinition items;
        private bool allowEmptyValue;
        private HttpMethodKind security;
        private bool allowReserved;
        private string format;
        private bool isExplicit;
    }
}
