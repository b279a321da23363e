/*
 * Tests Planning, its timetable collection and the rules on removing plannings and salons.
 * Plannings come from fixture.NewPlanning: unique title, cost 100, default max 3, and a gender
 * from a nullable bool where null means either. Registrations come from fixture.NewRegister, with
 * dates counted in days from today. The tests cover edit and read-back, gender, sport and coach
 * filters, refusal to remove while rows depend on a planning, who may attend on a day, the
 * timetable, and session counts over a date range.
 */
using System;
using System.Data;
using System.Linq;
using Log;
using Process;
using Xunit;

namespace Log.Tests
{
    /// <summary>
    /// Shares the single DatabaseFixture of the "Database" collection with the other test classes.
    /// </summary>
    [Collection("Database")]
    public class PlanningTests
    {
        private readonly DatabaseFixture fixture;
        private readonly Database db;

        public PlanningTests(DatabaseFixture fixture)
        {
            this.fixture = fixture;
            db = fixture.Database;
        }

        /// <summary>
        /// Builds a timetable entry on whole hours: Entry(Friday, 17, 19) runs from 17:00:00 to
        /// 19:00:00.
        /// </summary>
        private static TimeTable Entry(TimeTable.Days day, int from, int to)
        {
            return new TimeTable { Day = day, StartTime = new Time(from, 0, 0), TimeOut = new Time(to, 0, 0) };
        }

        [Fact]
        public void AddEditAndGetById()
        {
            Salon salon = fixture.NewSalon("Planning salon");
            Planning planning = fixture.NewPlanning(salon, "Karate", "Reza");
            Assert.NotEqual(0, planning.PlanningId);
            // A new planning starts with an empty timetable.
            Assert.Equal(0, planning.timeTableCollection.Count);

            planning.Title = "Karate evening";
            planning.Cost = 250.5m;
            planning.Gender = new Gender(false);
            planning.SessionCount = 12;
            planning.DayChecker = true;
            Assert.Null(Planning.Edit(db, planning, salon));

            Planning read = Planning.GetById(db, planning.PlanningId);
            // Sport, Coach and Max were not edited, so they keep the values from NewPlanning,
            // including the default max of 3.
            Assert.Equal(new object[] { "Karate evening", 250.5m, false, 12, true, "Karate", "Reza", 3 },
                new object[] { read.Title, read.Cost, read.Gender.ToBoolean(), read.SessionCount, read.DayChecker, read.Sport, read.Coach, read.Max });
            Assert.Equal(salon.SalonId, read.GetSalon(db).SalonId);
            // No planning has id -1, so the lookup gives null.
            Assert.Null(Planning.GetById(db, -1));
        }

        [Fact]
        public void GetListSportsAndCoachsFilter()
        {
            Salon salon = fixture.NewSalon("Filter salon");
            // The three plannings are for men only (true), for either gender (null) and for women
            // only (false).
            Planning men = fixture.NewPlanning(salon, "Judo", "Kamran", true);
            Planning both = fixture.NewPlanning(salon, "Swimming", "Leila", null);
            Planning women = fixture.NewPlanning(salon, "Swimming", "Mina", false);

            // Treats a null list as empty and sorts the ids, so the comparisons ignore result
            // order.
            Func<Planning[], int[]> ids = list => (list ?? new Planning[0]).Select(p => p.PlanningId).OrderBy(i => i).ToArray();
            // The men filter returns the men's planning and the either-gender one, but not the
            // women's. The women filter mirrors this.
            Assert.Equal(new[] { men.PlanningId, both.PlanningId }, ids(Planning.GetList(db, null, new Gender(true), salon)));
            Assert.Equal(new[] { both.PlanningId, women.PlanningId }, ids(Planning.GetList(db, null, new Gender(false), salon)));
            Assert.Equal(new[] { men.PlanningId }, ids(Planning.GetList(db, "Judo", null, salon)));
            // The coach filter is passed positionally after a null sport and null gender.
            Assert.Equal(new[] { women.PlanningId }, ids(Planning.GetList(db, null, null, salon, "Mina")));
            // The men filter keeps Swimming through the either-gender planning, and the sports are
            // expected in this exact order.
            Assert.Equal(new[] { "Judo", "Swimming" }, Planning.GetSports(db, new Gender(true), salon));
            Assert.Equal(new[] { "Leila", "Mina" }, Planning.GetCoachs(db, null, salon, "Swimming"));
            // With the men filter only Leila remains, since Mina's Swimming planning is
            // women-only.
            Assert.Equal(new[] { "Leila" }, Planning.GetCoachs(db, new Gender(true), salon, "Swimming"));
        }

        [Fact]
        public void RemoveIsRefusedWhileRegistrationsExistAndSalonRemoveWhilePlanningsExist()
        {
            Salon salon = fixture.NewSalon("Busy salon");
            Planning planning = fixture.NewPlanning(salon);
            Register register = fixture.NewRegister(fixture.NewMember("Registered"), planning, 0, 30);

            // Both refusals come back as a returned ArgumentException, not a thrown one. The
            // planning is refused while it has a registration, and the salon while it has a
            // planning.
            Assert.IsType<ArgumentException>(Planning.Remove(db, planning));
            Assert.IsType<ArgumentException>(Salon.Remove(db, salon));

            // The order matters: register, then planning, then salon, each removable only once its
            // dependents are gone.
            Assert.Null(Register.Remove(db, register));
            Assert.Null(Planning.Remove(db, planning));
            Assert.Null(Planning.GetById(db, planning.PlanningId));
            Assert.Null(Salon.Remove(db, salon));
        }

        [Fact]
        public void GetMembersGivesWhoMayAttendOnTheDay()
        {
            Planning planning = fixture.NewPlanning(fixture.NewSalon("Capacity salon"));
            Member current = fixture.NewMember("Current");
            // Current runs from five days ago to five ahead with 10 sessions. Expired ended
            // yesterday. Used up has current dates but 0 sessions.
            fixture.NewRegister(current, planning, -5, 5);
            fixture.NewRegister(fixture.NewMember("Expired"), planning, -30, -1);
            fixture.NewRegister(fixture.NewMember("Used up"), planning, -5, 5, 0);

            DataTable members = planning.GetMembers(db, Date.Now());

            // Only Current is listed, so attending needs both a date range covering the day and
            // sessions left.
            Assert.Equal(new[] { current.MemberId }, members.AsEnumerable().Select(r => r.Field<int>("MemberId")));
        }

        [Fact]
        public void TimeTableAddRemoveClearAndLookups()
        {
            Planning planning = fixture.NewPlanning(fixture.NewSalon("Timetable salon"));
            // Casts today's day number to TimeTable.Days, so the entry added next matches today's
            // date in GetByDateTime.
            TimeTable.Days today = (TimeTable.Days)Date.Now().GetDayNumber();
            // Adding to the collection also stores the entry, since GetById below reads two
            // entries back from the database.
            Assert.Null(planning.timeTableCollection.Add(Entry(today, 8, 10)));
            Assert.Null(planning.timeTableCollection.Add(Entry(TimeTable.Days.Friday, 17, 19)));

            Assert.Equal(2, planning.timeTableCollection.Count);
            Assert.Equal("08:00:00", planning.timeTableCollection[0].StartTime.ToString());
            // An index past the end gives null rather than throwing.
            Assert.Null(planning.timeTableCollection[5]);
            Assert.True(planning.timeTableCollection.GetByDay((int)TimeTable.Days.Friday));
            // 09:30 falls inside the 08:00 to 10:00 entry, while 10:30 falls outside it.
            Assert.True(planning.timeTableCollection.GetByDateTime(Date.Now(), new Time(9, 30, 0)));
            Assert.False(planning.timeTableCollection.GetByDateTime(Date.Now(), new Time(10, 30, 0)));
            Assert.Equal(2, Planning.GetById(db, planning.PlanningId).timeTableCollection.Count);

            // A fresh Entry with the same day and hours removes the stored one, so entries are
            // matched by value.
            Assert.Null(planning.timeTableCollection.Remove(Entry(TimeTable.Days.Friday, 17, 19)));
            Assert.Equal(1, planning.timeTableCollection.Count);
            Assert.False(planning.timeTableCollection.GetByDay((int)TimeTable.Days.Friday));

            Assert.Null(planning.timeTableCollection.Clear());
            Assert.Equal(0, planning.timeTableCollection.Count);
            // Clear also removes today's entry, so no day is left.
            Assert.False(planning.timeTableCollection.GetByDay((int)today));
        }

        [Fact]
        public void GetSessionCountCountsTimetableDaysCappedByMaxInEachWeekBlock()
        {
            // A max of 2 with entries on Saturday, Monday and Wednesday gives three timetable days
            // per week.
            Planning planning = fixture.NewPlanning(fixture.NewSalon("Session salon"), max: 2);
            planning.timeTableCollection.Add(Entry(TimeTable.Days.Saturday, 8, 9));
            planning.timeTableCollection.Add(Entry(TimeTable.Days.Monday, 8, 9));
            planning.timeTableCollection.Add(Entry(TimeTable.Days.Wednesday, 8, 9));
            // Steps forward a day at a time until GetDayNumber is 0, the day this test takes as
            // the start of a week block.
            Date saturday = Date.Now();
            while (saturday.GetDayNumber() != 0)
                saturday.Inc();
            // Parsing the text makes a separate Date, so Increment on nextSaturday leaves saturday
            // where it is.
            Date nextSaturday = Date.Parse(saturday.ToString());
            nextSaturday.Increment(7);

            // From Saturday to the next Saturday inclusive there are four timetable days: Sat, Mon
            // and Wed in the first week, capped at max 2, plus Sat in the second. That gives 2 + 1
            // = 3.
            Assert.Equal(3, Planning.GetSessionCount(planning, saturday, nextSaturday));
            // A range of one Saturday holds one timetable day, which is under the cap.
            Assert.Equal(1, Planning.GetSessionCount(planning, saturday, saturday));
            Assert.Equal(7, nextSaturday.Sub(saturday));
        }
    }
}
