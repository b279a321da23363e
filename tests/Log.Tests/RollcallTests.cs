/*
 * Integration tests for roll calls against a shared database, driven through static Rollcall
 * methods. They cover adding and closing roll calls, moving and removing them, lookups by
 * register, salon and member, report filters, and how roll calls use up a register's sessions.
 * Each test first builds its own member, salon, planning and register through the fixture, then
 * adds roll calls and checks what the queries return. Most calls return null on success, and the
 * tests assert that.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Log;
using Process;
using Xunit;

namespace Log.Tests
{
    [Collection("Database")]
    public class RollcallTests
    {
        private readonly DatabaseFixture fixture;
        private readonly Database db;

        public RollcallTests(DatabaseFixture fixture)
        {
            // The fixture comes from the "Database" collection, so every test class in that
            // collection uses the same database. Tests keep their rows apart by creating fresh
            // records.
            this.fixture = fixture;
            db = fixture.Database;
        }

        /// <summary>
        /// A logout of 0 gives an empty Time, which makes an open roll call. Call(today, 8) logs in
        /// at 08:00:00 with no logout, and Call(today, 8, 10) logs out at 10:00:00.
        /// </summary>
        private static Rollcall Call(Date date, int login, int logout = 0)
        {
            return new Rollcall(date, new Time(login, 0, 0), logout == 0 ? new Time() : new Time(logout, 0, 0));
        }

        private static string[] Texts(List<Rollcall> list)
        {
            // A null list becomes an empty array, so queries that return null for "nothing found"
            // can still be compared. An open roll call prints its logout as "00:00:00".
            return (list ?? new List<Rollcall>()).Select(c => c.Date + " " + c.LoginTime + " " + c.LogoutTime).ToArray();
        }

        [Fact]
        public void AddUsesASessionEditLogsOutAndRemoveGivesItBack()
        {
            Member member = fixture.NewMember("Attending");
            // The last argument gives the register 10 sessions. Adding a roll call lowers this to
            // 9, and removing it brings it back to 10.
            Register register = fixture.NewRegister(member, fixture.NewPlanning(fixture.NewSalon("Roll salon")), -5, 5, 10);
            Date today = Date.Now();

            Assert.Null(Rollcall.Add(db, Call(today, 8), register));
            Assert.Equal(9, Register.GetById(db, register.RegisterId).SessionCount);
            Assert.Equal(new[] { today + " 08:00:00 00:00:00" }, Texts(Rollcall.GetList(db, register, today)));
            // GetLoginRollCalls holds only open roll calls. After the edit below sets a logout,
            // this register drops out of it, and the result may then be null.
            Assert.Contains(Rollcall.GetLoginRollCalls(db, today), c => c.RegisterId == register.RegisterId);

            Assert.Null(Rollcall.Edit(db, Call(today, 8, 10), register));
            Assert.Equal(new[] { today + " 08:00:00 10:00:00" }, Texts(Rollcall.GetList(db, register, today)));
            Assert.DoesNotContain(Rollcall.GetLoginRollCalls(db, today) ?? new List<Rollcall>(), c => c.RegisterId == register.RegisterId);

            // This Edit overload takes the stored roll call plus a new date, login and logout.
            // Matching the old values moves the record to yesterday at 09:00 to 11:00, so today's
            // list becomes null while the list for any date, queried with null, shows the moved
            // row.
            Assert.Null(Rollcall.Edit(db, Call(today, 8, 10), DatabaseFixture.Day(-1), new Time(9, 0, 0), new Time(11, 0, 0), register));
            Assert.Null(Rollcall.GetList(db, register, today));
            Assert.Equal(new[] { DatabaseFixture.Day(-1) + " 09:00:00 11:00:00" }, Texts(Rollcall.GetList(db, register, null)));

            Assert.Null(Rollcall.Remove(db, register, Call(DatabaseFixture.Day(-1), 9, 11)));
            Assert.Null(Rollcall.GetList(db, register, null));
            Assert.Equal(10, Register.GetById(db, register.RegisterId).SessionCount);
        }

        [Fact]
        public void ListsBySalonAndTheLastRollCallsOfAMember()
        {
            Salon salon = fixture.NewSalon("Last salon");
            Member member = fixture.NewMember("Regular");
            Register first = fixture.NewRegister(member, fixture.NewPlanning(salon), -5, 5);
            Register second = fixture.NewRegister(member, fixture.NewPlanning(salon), -5, 5);
            Register elsewhere = fixture.NewRegister(member, fixture.NewPlanning(fixture.NewSalon("Else salon")), -5, 5);
            Date today = Date.Now();
            Rollcall.Add(db, Call(today, 8, 9), first);
            Rollcall.Add(db, Call(today, 10), second);
            Rollcall.Add(db, Call(today, 12), elsewhere);

            // A salon query leaves out the register in the other salon and lists the remaining two
            // in register order.
            Assert.Equal(new[] { first.RegisterId, second.RegisterId }, Rollcall.GetList(db, salon, today).Select(c => c.RegisterId));
            // The registers come back ordered by their latest login, newest first: 12:00, then
            // 10:00, then 08:00. Passing the salon narrows the result to the two registers in it.
            Assert.Equal(new[] { elsewhere.RegisterId, second.RegisterId, first.RegisterId },
                Rollcall.GetRegistersLastOfRollCall(db, member, null, today).Select(r => r.RegisterId));
            Assert.Equal(new[] { second.RegisterId, first.RegisterId },
                Rollcall.GetRegistersLastOfRollCall(db, member, salon, today).Select(r => r.RegisterId));
            Assert.Equal("12:00:00", Rollcall.GetLastRollCall(db, member, null, today).LoginTime.ToString());
            // With a null member, the lookup goes by register, so it returns first's closed roll
            // call and its 09:00 logout.
            Assert.Equal("09:00:00", Rollcall.GetLastRollCall(db, null, first, today).LogoutTime.ToString());
            Assert.Null(Rollcall.GetLastRollCall(db, member, null, DatabaseFixture.Day(-1)));
        }

        [Fact]
        public void GetTypeGivesTheOpenRollCallOfTheDayGivenAndItsRegistration()
        {
            Salon salon = fixture.NewSalon("Type salon");
            Member member = fixture.NewMember("Inside");
            Register register = fixture.NewRegister(member, fixture.NewPlanning(salon), -5, 5);
            Date yesterday = DatabaseFixture.Day(-1);
            Rollcall.Add(db, Call(yesterday, 7), register);

            Register found = null;
            // The register is returned through ref. Once the roll call is closed, the method
            // returns null and leaves the ref null too.
            Rollcall open = Rollcall.GetType(db, member, salon, yesterday, ref found);
            Assert.Equal("07:00:00", open.LoginTime.ToString());
            Assert.Equal(register.RegisterId, found.RegisterId);

            Rollcall.Edit(db, Call(yesterday, 7, 8), register);
            Register none = null;
            Assert.Null(Rollcall.GetType(db, member, salon, yesterday, ref none));
            Assert.Null(none);
        }

        [Fact]
        public void GetRollCallsFilters()
        {
            Salon salon = fixture.NewSalon("Report salon");
            Planning planning = fixture.NewPlanning(salon, fixture.Unique("Boxing"), fixture.Unique("Coach"));
            Member member = fixture.NewMember(fixture.Unique("Reported"), false);
            Register register = fixture.NewRegister(member, planning, -10, 10);
            Register other = fixture.NewRegister(fixture.NewMember("Unreported"), planning, -10, 10);
            Rollcall.Add(db, Call(DatabaseFixture.Day(-3), 8), register);
            Rollcall.Add(db, Call(DatabaseFixture.Day(0), 8), register);
            Rollcall.Add(db, Call(DatabaseFixture.Day(0), 9), other);

            Assert.Equal(2, Rollcall.GetRollCalls(db, register).Rows.Count);
            Assert.Single(Rollcall.GetRollCalls(db, register, DatabaseFixture.Day(-1), DatabaseFixture.Day(1)).Rows);
            // The member filter uses CardId and FirstName, so a Member built from just those two
            // fields is enough. The date range from -5 to -2 keeps only the roll call from day -3,
            // and RegisterId reads back as decimal.
            DataTable byMember = Rollcall.GetRollCalls(db, new Member { CardId = member.CardId, FirstName = member.FirstName },
                DatabaseFixture.Day(-5), DatabaseFixture.Day(-2), salon, planning.Sport, planning.Coach, planning);
            Assert.Equal(new[] { register.RegisterId }, byMember.AsEnumerable().Select(r => r.Field<decimal>("RegisterId")));
            Assert.Equal(3, Rollcall.GetRollCalls(db, null, null, null, salon).Rows.Count);
            // The two rows matched by this gender filter are the two roll calls of register.
            Assert.Equal(2, Rollcall.GetRollCalls(db, new Member { Gender = new Gender(false) }, null, null, salon).Rows.Count);
        }

        [Fact]
        public void RollCallsUseUpTheSessionsOfALimitedPlanningOnly()
        {
            Salon salon = fixture.NewSalon("Sessions salon");
            Member limited = fixture.NewMember("Limited");
            Member unlimited = fixture.NewMember("Unlimited");
            // The limited planning gives the register a single session. Two roll calls still leave
            // a count of zero, and Member.IsValid then turns false.
            Register one = fixture.NewRegister(limited, fixture.NewPlanning(salon), -5, 5, 1);
            // A planning with validity -1 does not use up sessions, so the unlimited member stays
            // valid after a roll call.
            Register open = fixture.NewRegister(unlimited, fixture.NewPlanning(salon, validity: -1), -5, 5, 1);
            Assert.True(Member.IsValid(db, limited));

            Rollcall.Add(db, Call(DatabaseFixture.Day(-1), 8), one);
            Rollcall.Add(db, Call(DatabaseFixture.Day(0), 8), one);
            Rollcall.Add(db, Call(DatabaseFixture.Day(0), 8), open);

            Assert.Equal(0, Register.GetById(db, one.RegisterId).SessionCount);
            Assert.False(Member.IsValid(db, limited));
            Assert.True(Member.IsValid(db, unlimited));
        }
    }
}
