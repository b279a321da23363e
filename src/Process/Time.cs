using System;

namespace Process
{
    /// <summary>
    /// A time of day. A Time built with no arguments is 00:00:00, which the database reads as
    /// unset. Times travel as "HH:mm:ss" text.
    /// </summary>
    public class Time
    {
        private int hour;
        private int minute;
        private int second;

        public Time()
        {
        }

        public Time(int Hour, int Minute, int Second)
        {
            this.hour = Hour;
            this.minute = Minute;
            this.second = Second;
        }

        /// <summary>
        /// Reads "HH:mm:ss" or "HH:mm"; null, empty or malformed text gives 00:00:00.
        /// </summary>
        public static Time Parse(string Text)
        {
            string[] parts = (Text ?? "").Split(':');
            int Hour, Minute, Second = 0;
            if ((parts.Length == 2 || parts.Length == 3) && int.TryParse(parts[0], out Hour) && int.TryParse(parts[1], out Minute)
                && (parts.Length == 2 || int.TryParse(parts[2], out Second)))
                return new Time(Hour, Minute, Second);
            return new Time();
        }

        public string ToShortString()
        {
            return String.Format("{0:00}:{1:00}", hour, minute);
        }

        public override string ToString()
        {
            return String.Format("{0:00}:{1:00}:{2:00}", hour, minute, second);
        }
    }
}
