namespace Process
{
    /// <summary>
    /// One weekly session of a planning: its day and its start and end times.
    /// </summary>
    public class TimeTable
    {
        public enum Days { Saturday, Sunday, Monday, Tuesday, Wednesday, Thursday, Friday }

        public Time StartTime { get; set; }
        public Time TimeOut { get; set; }
        public Days Day { get; set; }
    }
}
