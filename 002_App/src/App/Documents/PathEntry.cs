/*
 * PathEntry is a mutable record whose properties all read and write a backing field directly, with
 * no validation or copying. Lists and info objects are therefore shared with whoever assigns them.
 * It carries one info slot per kind, each with its own type. Nothing in the class ties a slot to
 * the value of Info, so any number of slots can be set at once.
 */
using System.Collections.Generic;

namespace App.Documents {
    /// <summary>
    /// Describes one schema type: its names, its kind and the info for that kind; name and
    /// full reference start empty, the enum values and the info objects start null.
    /// </summary>
    internal class PathEntry {
        /// <summary>
        /// Starts as an empty string, never null, until a caller assigns null.
        /// </summary>
        public string Name {
            get {
                return this.name;
            }
            set {
                this.name = value;
            }
        }

        /// <summary>
        /// Starts as an empty string, like Name.
        /// </summary>
        public string FullReference {
            get {
                return this.fullReference;
            }
            set {
                this.fullReference = value;
            }
        }

        /// <summary>
        /// Holds the default value of SchemaKind until it is assigned.
        /// </summary>
        public SchemaKind Info {
            get {
                return this.info;
            }
            set {
                this.info = value;
            }
        }

        /// <summary>
        /// Null means no enum kind was set.
        /// </summary>
        public ModelKind? EnumKind {
            get {
                return this.enumKind;
            }
            set {
                this.enumKind = value;
            }
        }
        /// <summary>
        /// The getter returns the stored list itself, so changes made through it are visible to
        /// every holder of this entry.
        /// </summary>
        public System.Collections.Generic.List<string> EnumValues {
            get {
                return this.enumValues;
            }
            set {
                this.enumValues = value;
            }
        }

        /// <summary>
        /// Starts false. It is set independently of Info and of every info slot.
        /// </summary>
        public bool IsNullable {
            get {
                return this.isNullable;
            }
            set {
                this.isNullable = value;
            }
        }

        /// <summary>
        /// Like every info slot below, this stays null until assigned and is not cleared when Info
        /// changes.
        /// </summary>
        public FieldOptions PrimitiveInfo {
            get {
                return this.primitiveInfo;
            }
            set {
                this.primitiveInfo = value;
            }
        }

        public ValidationRule ArrayInfo {
            get {
                return this.arrayInfo;
            }
            set {
                this.arrayInfo = value;
            }
        }

        public Document ObjectInfo {
            get {
                return this.objectInfo;
            }
            set {
                this.objectInfo = value;
            }
        }

        public ChoiceItem ReferenceInfo {
            get {
                return this.referenceInfo;
            }
            set {
                this.referenceInfo = value;
            }
        }

        public TreeNode FreeFormInfo {
            get {
                return this.freeFormInfo;
            }
            set {
                this.freeFormInfo = value;
            }
        }

        public TableLayout UnionInfo {
            get {
                return this.unionInfo;
            }
            set {
                this.unionInfo = value;
            }
        }

        public ValidationRules AliasInfo {
            get {
                return this.aliasInfo;
            }
            set {
                this.aliasInfo = value;
            }
        }

        public ParameterDefinition DictionaryInfo {
            get {
                return this.dictionaryInfo;
            }
            set {
                this.dictionaryInfo = value;
            }
        }

        /// <summary>
        /// Starts false. Nothing in this class sets it.
        /// </summary>
        public bool IsLeaf {
            get {
                return this.isLeaf;
            }
            set {
                this.isLeaf = value;
            }
        }

        /// <summary>
        /// Holds the default value of HttpMethodKind until it is assigned.
        /// </summary>
        public HttpMethodKind Scope {
            get {
                return this.scope;
            }
            set {
                this.scope = value;
            }
        }

        /// <summary>
        /// Starts false and stays false until a caller marks the entry.
        /// </summary>
        public bool IsUsed {
            get {
                return this.isUsed;
            }
            set {
                this.isUsed = value;
            }
        }

        /// <summary>
        /// Unlike Name and FullReference, this starts null rather than empty.
        /// </summary>
        public string ParentTypeName {
            get {
                return this.parentTypeName;
            }
            set {
                this.parentTypeName = value;
            }
        }

        /// <summary>
        /// Starts false. Nothing in this class sets it.
        /// </summary>
        public bool IsExplicit {
            get {
                return this.isExplicit;
            }
            set {
                this.isExplicit = value;
            }
        }

        private string name = string.Empty;
        private string fullReference = string.Empty;
        private SchemaKind info;
        private ModelKind? enumKind;
        /// <summary>
        /// Stays null until EnumValues is assigned.
        /// </summary>
        private System.Collections.Generic.List<string> enumValues;
        private bool isNullable;
        private FieldOptions primitiveInfo;
        private ValidationRule arrayInfo;
        private Document objectInfo;
        private ChoiceItem referenceInfo;
        private TreeNode freeFormInfo;
        private TableLayout unionInfo;
        private ValidationRules aliasInfo;
        private ParameterDefinition dictionaryInfo;
        private bool isLeaf;
        private HttpMethodKind scope;
        private bool isUsed;
        private string parentTypeName;
        private bool isExplicit;
    }
}
