namespace Log
{
    /// <summary>
    /// A group of members; members name it by GroupID.
    /// </summary>
    public class Group
    {
        public int GroupId { get; set; }
    }
}
