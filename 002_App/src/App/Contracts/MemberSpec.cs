namespace App.Contracts
{
    /// <summary>
    /// Mutable description of a member: its name, position, length and value type. The ints default
    /// to 0 and the others to null.
    /// </summary>
    internal class MemberSpec
    {
        private string name;
        private int position;
        private int length;
        private System.Type valueType;


        public string Name()
        {
            return name;
        }

        public void Name(string value)
        {
            name = value;
        }


        public int Position()
        {
            return position;
        }

        public void Position(int value)
        {
            position = value;
        }


        public int Length()
        {
            return length;
        }

        public void Length(int value)
        {
            length = value;
        }


        public System.Type ValueType()
        {
            return valueType;
        }

        public void ValueType(System.Type value)
        {
            valueType = value;
        }
    }
}
