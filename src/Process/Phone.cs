namespace Process
{
    /// <summary>
    /// A phone number, kept as it was given.
    /// </summary>
    public class Phone
    {
        private string number;

        public static Phone Parse(string Text)
        {
            Phone phone = new Phone();
            phone.number = Text;
            return phone;
        }

        public override string ToString()
        {
            return number ?? "";
        }
    }
}
