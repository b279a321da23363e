using System;
using System.Globalization;

namespace Process
{
    /// <summary>
    /// A day of the Persian calendar. A Date built with no arguments is unset: it prints as ""
    /// and is not valid. Dates travel to the database as their "yyyy/MM/dd" text.
    /// </summary>
    public class Date
    {
        private static readonly PersianCalendar calendar = new PersianCalendar();

        private int year;
        private int month;
        private int day;
        private bool set;

        public int Year
        {
            get { return year; }
        }

        public int Month
        {
            get { return month; }
        }

        public int Day
        {
            get { return day; }
        }

        public Date()
        {
        }

        public Date(int Year, int Month, int Day)
        {
            this.year = Year;
            this.month = Month;
            this.day = Day;
            this.set = true;
        }

        private Date(DateTime Value)
        {
            this.year = calendar.GetYear(Value);
            this.month = calendar.GetMonth(Value);
            this.day = calendar.GetDayOfMonth(Value);
            this.set = true;
        }

        public static Date Now()
        {
            return new Date(DateTime.Now);
        }

        /// <summary>
        /// Reads "yyyy/MM/dd"; null, empty or malformed text gives an unset Date.
        /// </summary>
        public static Date Parse(string Text)
        {
            string[] parts = (Text ?? "").Split('/');
            int Year, Month, Day;
            if (parts.Length == 3 && int.TryParse(parts[0], out Year) && int.TryParse(parts[1], out Month) && int.TryParse(parts[2], out Day))
            {
                Date date = new Date(Year, Month, Day);
                if (date.IsValid())
                    return date;
            }
            return new Date();
        }

        public bool IsValid()
        {
            if (!set || year < 1 || year > 9378 || month < 1 || month > 12 || day < 1)
                return false;
            return day <= calendar.GetDaysInMonth(year, month);
        }

        private DateTime ToDateTime()
        {
            return calendar.ToDateTime(year, month, day, 0, 0, 0, 0);
        }

        /// <summary>
        /// The whole days from Other to this date: positive when this date is later. An unset
        /// date counts as earlier than every set date, and two unset dates are 0 days apart.
        /// </summary>
        public int Sub(Date Other)
        {
            if (!set || !Other.set)
                return (set ? 1 : 0) - (Other.set ? 1 : 0);
            return (ToDateTime() - Other.ToDateTime()).Days;
        }

        /// <summary>
        /// Moves this date forward by the given number of days, in place.
        /// </summary>
        public void Increment(int Days)
        {
            Date next = new Date(ToDateTime().AddDays(Days));
            year = next.year;
            month = next.month;
            day = next.day;
        }

        public void Inc()
        {
            Increment(1);
        }

        /// <summary>
        /// The day of the week, 0 = Saturday ... 6 = Friday, as TimeTable.Days numbers them.
        /// </summary>
        public int GetDayNumber()
        {
            return ((int)ToDateTime().DayOfWeek + 1) % 7;
        }

        public override string ToString()
        {
            if (!set)
                return "";
            return String.Format("{0:0000}/{1:00}/{2:00}", year, month, day);
        }
    }
}
