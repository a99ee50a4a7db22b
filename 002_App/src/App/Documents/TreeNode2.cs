/*
 * Holds one node of a tree: name and title strings that start empty, a Priority value, tag and
 * child lists that start as new empty lists, required, deprecated and nullable flags, and an
 * optional maximum length. A tree is built by adding TreeNode2 objects to a parent's child list.
 * HasChildren and HasTags read whatever list is current, including one passed in through a setter.
 */
using System.Collections.Generic;

namespace App.Documents
{
    internal class TreeNode2
    {
        private string name = string.Empty;
        private string title = string.Empty;
        private Priority schemaRef;
        private List<string> tags = new List<string>();
        private bool isRequired;
        private bool isDeprecated;
        private List<TreeNode2> children = new List<TreeNode2>();
        /// <summary>
        /// Null means no maximum length was set, which is distinct from a limit of zero.
        /// </summary>
        private int? maxLength;
        private bool isNullable;

        public string GetName()
        {
            return name;
        }

        public void SetName(string value)
        {
            name = value;
        }

        public string GetTitle()
        {
            return title;
        }

        public void SetTitle(string value)
        {
            title = value;
        }

        public Priority GetSchemaRef()
        {
            return schemaRef;
        }

        public void SetSchemaRef(Priority value)
        {
            schemaRef = value;
        }

        public List<string> GetTags()
        {
            return tags;
        }

        /// <summary>
        /// This overload takes strings and replaces the list that GetTags returns; it stores the
        /// caller's list itself, so later changes to it show through here.
        /// </summary>
        public void SetChildren(List<string> value)
        {
            tags = value;
        }

        public bool GetIsRequired()
        {
            return isRequired;
        }

        public void SetIsRequired(bool value)
        {
            isRequired = value;
        }

        public bool GetIsDeprecated()
        {
            return isDeprecated;
        }

        public void SetIsDeprecated(bool value)
        {
            isDeprecated = value;
        }

        public List<TreeNode2> GetChildren()
        {
            return children;
        }

        public void SetChildren(List<TreeNode2> value)
        {
            children = value;
        }

        public int? GetMaxLength()
        {
            return maxLength;
        }

        public void SetMaxLength(int? value)
        {
            maxLength = value;
        }

        public bool GetIsNullable()
        {
            return isNullable;
        }

        public void SetIsNullable(bool value)
        {
            isNullable = value;
        }

        /// <summary>
        /// Throws NullReferenceException if the child list was set to null; a node with an empty
        /// list counts as a leaf.
        /// </summary>
        public bool HasChildren()
        {
            return GetChildren().Count > 0;
        }

        public bool HasTags()
        {
            return GetTags().Count > 0;
        }
    }
}
