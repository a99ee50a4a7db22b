using System.Collections.Generic;

namespace App.Documents {
    /// <summary>
    /// Describes a single parameter-like entry; name and description start empty, tags and most
    /// object fields start null.
    /// </summary>
    internal class PathEntry {
        public string Name() {
            return this.name;
        }

        public void Name(string value) {
            this.name = value;
        }

        public string Description() {
            return this.description;
        }

        public void Description(string value) {
            this.description = value;
        }

        public SchemaKind Info() {
            return this.info;
        }

        public void Info(SchemaKind value) {
            this.info = value;
        }

        /// <summary>
        /// Null means no location was set.
        /// </summary>
        public ModelKind? Location() {
            return this.location;
        }

        public void Location(ModelKind? value) {
            this.location = value;
        }
        public System.Collections.Generic.List<string> Tags() {
            return this.tags;
        }

        public void Tags(System.Collections.Generic.List<string> value) {
            this.tags = value;
        }

        public bool IsRequired() {
            return this.isRequired;
        }

        public void IsRequired(bool value) {
            this.isRequired = value;
        }

        public FieldOptions Style() {
            return this.style;
        }

        public void Style(FieldOptions value) {
            this.style = value;
        }

        public ValidationRule Schema() {
            return this.schema;
        }

        public void Schema(ValidationRule value) {
            this.schema = value;
        }

        public Document Example() {
            return this.example;
        }

        public void Example(Document value) {
            this.example = value;
        }

        public ChoiceItem Content() {
            return this.content;
        }

        public void Content(ChoiceItem value) {
            this.content = value;
        }

        public TreeNode Links() {
            return this.links;
        }

        public void Links(TreeNode value) {
            this.links = value;
        }

        public TableLayout Extensions() {
            return this.extensions;
        }

        public void Extensions(TableLayout value) {
            this.extensions = value;
        }

        public ValidationRules Encoding() {
            return this.encoding;
        }

        public void Encoding(ValidationRules value) {
            this.encoding = value;
        }

        public ParameterDefinition Items() {
            return this.items;
        }

        public void Items(ParameterDefinition value) {
            this.items = value;
        }

        public bool AllowEmptyValue() {
            return this.allowEmptyValue;
        }

        public void AllowEmptyValue(bool value) {
            this.allowEmptyValue = value;
        }

        public HttpMethodKind Security() {
            return this.security;
        }

        public void Security(HttpMethodKind value) {
            this.security = value;
        }

        public bool AllowReserved() {
            return this.allowReserved;
        }

        public void AllowReserved(bool value) {
            this.allowReserved = value;
        }

        public string Format() {
            return this.format;
        }

        public void Format(string value) {
            this.format = value;
        }

        public bool IsExplicit() {
            return this.isExplicit;
        }

        public void IsExplicit(bool value) {
            this.isExplicit = value;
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
