/*
 * Mutable description of a member: its name, an integer position and length, and its value type.
 */
namespace App.Contracts
{
    internal class MemberSpec
    {
        private string name;
        private int position;
        private int length;
        private System.Type valueType;


        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }


        /// <summary>
        /// Position and Length are plain ints with no range check, so negative values are accepted.
        /// Both start at 0 until set.
        /// </summary>
        public int Position
        {
            get
            {
                return position;
            }
            set
            {
                position = value;
            }
        }


        public int Length
        {
            get
            {
                return length;
            }
            set
            {
                length = value;
            }
        }


        public System.Type ValueType
        {
            get
            {
                return valueType;
            }
            set
            {
                valueType = value;
            }
        }
    }
}
