namespace Process
{
    /// <summary>
    /// true is a man, false a woman, and null both (a planning may be for both).
    /// </summary>
    public class Gender
    {
        private bool? value;

        public Gender(bool? Value)
        {
            this.value = Value;
        }

        public bool? ToBoolean()
        {
            return value;
        }

        public override string ToString()
        {
            if (value == null)
                return "";
            return value.Value ? "مرد" : "زن";
        }
    }
}
