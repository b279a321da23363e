/*
 * Tests Register: add and read-back, edit with a move to another planning, removal, and the list
 * queries for filters, groups, expiry and validity. Registrations come from fixture.NewRegister,
 * with dates counted in days from today. Other tests add rows to the same database, so each table
 * is narrowed with DatabaseFixture.Among to the ids made here before comparing. Register ids are
 * decimal, so the helpers and asserts use decimal.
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
    /// <summary>
    /// Shares the single DatabaseFixture of the "Database" collection with the other test classes.
    /// </summary>
    [Collection("Database")]
    public class RegisterTests
    {
        private readonly DatabaseFixture fixture;
        private readonly Database db;

        public RegisterTests(DatabaseFixture fixture)
        {
            this.fixture = fixture;
            db = fixture.Database;
        }

        /// <summary>
        /// Gives the RegisterId values of the table that belong to the given registrations, in
        /// table order; a null table gives none.
        /// </summary>
        private static decimal[] Ids(DataTable table, params Register[] among)
        {
            return DatabaseFixture.Among(table, "RegisterId", among.Select(r => r.RegisterId).ToArray());
        }

        [Fact]
        public void AddGetEditAndRemove()
        {
            Member member = fixture.NewMember("Enrolled");
            Planning planning = fixture.NewPlanning(fixture.NewSalon("Register salon"));
            Planning other = fixture.NewPlanning(fixture.NewSalon("Other salon"));
            // Runs from yesterday to 29 days ahead with 12 sessions, cost 500 and discount 50.
            // NewRegister puts 12 into both SessionCount and Number.
            Register register = fixture.NewRegister(member, planning, -1, 29, 12, 500, 50);
            Assert.NotEqual(0m, register.RegisterId);

            Register read = Register.GetById(db, register.RegisterId);
            Assert.Equal(new object[] { DatabaseFixture.Day(-1).ToString(), DatabaseFixture.Day(29).ToString(), 12, 12, 500m, 50m },
                new object[] { read.StartDate.ToString(), read.DateOut.ToString(), read.SessionCount, read.Number, read.Cost, read.Discount });
            Assert.Equal(planning.PlanningId, read.GetPlanning(db).PlanningId);
            Assert.Equal(member.MemberId, read.GetMember(db).MemberId);

            read.SessionCount = 4;
            read.ClubDiscount = 20;
            // Passing other moves the registration to the other planning; the member stays the
            // same, as the next lines check.
            Assert.Null(Register.Edit(db, read, other));
            Register edited = Register.GetById(db, register.RegisterId);
            Assert.Equal(4, edited.SessionCount);
            Assert.Equal(20m, edited.ClubDiscount);
            Assert.Equal(other.PlanningId, edited.GetPlanning(db).PlanningId);
            Assert.Equal(member.MemberId, edited.GetMember(db).MemberId);

            Assert.Null(Register.Remove(db, register));
            Assert.Null(Register.GetById(db, register.RegisterId));
        }

        [Fact]
        public void GetRegistersFiltersLeaveTheOtherRowsOut()
        {
            Salon salonA = fixture.NewSalon("Salon A"), salonB = fixture.NewSalon("Salon B");
            Planning planningA = fixture.NewPlanning(salonA, fixture.Unique("SportA"), fixture.Unique("CoachA"));
            Planning planningB = fixture.NewPlanning(salonB, fixture.Unique("SportB"), fixture.Unique("CoachB"));
            Member memberA = fixture.NewMember(fixture.Unique("Amir"), true, m => m.LastName = fixture.Unique("Alavi"));
            Member memberB = fixture.NewMember(fixture.Unique("Bahar"), false, m => m.LastName = fixture.Unique("Bahrami"));
            // a belongs to a man in salon A and runs from -10 to +20, so it is current. b belongs
            // to a woman in salon B and ran from -40 to -5, so it has ended.
            Register a = fixture.NewRegister(memberA, planningA, -10, 20);
            Register b = fixture.NewRegister(memberB, planningB, -40, -5);
            Register[] A = { a }, B = { b };
            // Maps the matching ids back to the registrations in table order. The unfiltered query
            // must list a before b.
            Func<DataTable, Register[]> found = table => Ids(table, a, b).Select(id => id == a.RegisterId ? a : b).ToArray();

            Assert.Equal(new[] { a, b }, found(Register.GetRegisters(db)));
            Assert.Equal(A, found(Register.GetRegisters(db, memberA.MemberId)));
            // Zero as the member id means no member filter, so only the card id narrows this
            // query.
            Assert.Equal(B, found(Register.GetRegisters(db, 0, memberB.CardId)));
            Assert.Equal(A, found(Register.GetRegisters(db, 0, null, memberA.FirstName)));
            Assert.Equal(B, found(Register.GetRegisters(db, 0, null, null, memberB.LastName)));
            Assert.Equal(B, found(Register.GetRegisters(db, Gender: new Gender(false))));
            Assert.Equal(A, found(Register.GetRegisters(db, Salon: salonA)));
            Assert.Equal(A, found(Register.GetRegisters(db, Sport: planningA.Sport)));
            Assert.Equal(B, found(Register.GetRegisters(db, Coach: planningB.Coach)));
            Assert.Equal(B, found(Register.GetRegisters(db, Planning: planningB)));
            // NewRegister uses the start day as the register day. From -20 therefore keeps a (-10)
            // and drops b (-40), and To -20 keeps b.
            Assert.Equal(A, found(Register.GetRegisters(db, RegisterDateFrom: DatabaseFixture.Day(-20))));
            Assert.Equal(B, found(Register.GetRegisters(db, RegisterDateTo: DatabaseFixture.Day(-20))));
            // From and To both at -10 still keep a, so both bounds are inclusive. To -11 keeps
            // only b, which started at -40.
            Assert.Equal(A, found(Register.GetRegisters(db, StartDateFrom: DatabaseFixture.Day(-10), StartDateTo: DatabaseFixture.Day(-10))));
            Assert.Equal(B, found(Register.GetRegisters(db, StartDateTo: DatabaseFixture.Day(-11))));
            // a ends at +20, so it passes From today. b ended at -5, so it passes To today.
            Assert.Equal(A, found(Register.GetRegisters(db, ExpireDateFrom: DatabaseFixture.Day(0))));
            Assert.Equal(B, found(Register.GetRegisters(db, ExpireDateTo: DatabaseFixture.Day(0))));
            // Valid keeps the current a, and Invalid keeps b, which has ended.
            Assert.Equal(A, found(Register.GetRegisters(db, RegisterStatus: Member.RegisterStatus.Valid)));
            Assert.Equal(B, found(Register.GetRegisters(db, RegisterStatus: Member.RegisterStatus.Invalid)));
        }

        [Fact]
        public void GetGroupRegistersListsOnlyMembersOfAGroup()
        {
            Planning planning = fixture.NewPlanning(fixture.NewSalon("Group salon"));
            Member grouped = fixture.NewMember("Grouped", true, m => m.GroupID = 5);
            Member alone = fixture.NewMember("Alone");
            Register inGroup = fixture.NewRegister(grouped, planning, 0, 10);
            Register single = fixture.NewRegister(alone, planning, 0, 10);

            // Filtering by this test's planning keeps the group's row and leaves out rows from
            // other tests.
            DataTable table = Register.GetGroupRegisters(db, Planning: planning);

            Assert.Equal(new[] { inGroup.RegisterId }, Ids(table, inGroup, single));
            // The only row left is the grouped member's, which carries its GroupID of 5.
            Assert.Equal(5, table.Rows[0].Field<int>("GroupID"));
        }

        [Fact]
        public void GetExpireRegistersGivesTheRegistrationsRunningOut()
        {
            Salon salon = fixture.NewSalon("Expire salon");
            Planning limited = fixture.NewPlanning(salon);
            // Validity -1 marks this planning as unlimited; its registrations stay off the expiry
            // list.
            Planning unlimited = fixture.NewPlanning(salon, validity: -1);
            Member member = fixture.NewMember("Expiring");
            // The window is today to +7 with a limit of 2 sessions. endsSoon ends at +3, inside
            // the window. fewSessions has 1 session against the limit of 2. plenty has 10 sessions
            // and ends at +30. ended stopped yesterday. noLimit is on the unlimited planning.
            Register endsSoon = fixture.NewRegister(member, limited, -20, 3);
            Register fewSessions = fixture.NewRegister(member, limited, -20, 30, 1);
            Register plenty = fixture.NewRegister(member, limited, -20, 30, 10);
            Register ended = fixture.NewRegister(member, limited, -20, -1, 1);
            Register noLimit = fixture.NewRegister(member, unlimited, -20, 30, 1);

            List<Register> list = Register.GetExpireRegisters(db, 2, DatabaseFixture.Day(0), DatabaseFixture.Day(7));

            Register[] all = { endsSoon, fewSessions, plenty, ended, noLimit };
            // Keeps only ids made here and sorts them. Only endsSoon and fewSessions are expected.
            Assert.Equal(new[] { endsSoon.RegisterId, fewSessions.RegisterId },
                list.Select(r => r.RegisterId).Where(id => all.Any(r => r.RegisterId == id)).OrderBy(id => id));
        }

        [Fact]
        public void ValidationRegistersAndMemberIsValid()
        {
            Salon salon = fixture.NewSalon("Validation salon");
            Planning planning = fixture.NewPlanning(salon);
            Member member = fixture.NewMember("Valid");
            Register valid = fixture.NewRegister(member, planning, -2, 2);
            Register old = fixture.NewRegister(member, planning, -30, -3);

            // Filtered to this salon, only the current registration counts. old ended three days
            // ago.
            Assert.Equal(new[] { valid.RegisterId }, Ids(Register.GetValidationRegisters(db, member, salon), valid, old));
            Assert.Equal(new[] { valid.RegisterId }, Register.GetListOfValidationRegisters(db, member, salon).Select(r => r.RegisterId));
            // A salon with no registrations gives null rather than an empty list.
            Assert.Null(Register.GetListOfValidationRegisters(db, member, fixture.NewSalon("Empty salon")));
            Assert.True(Member.IsValid(db, member));

            // Zero sessions makes the member invalid even though the dates still cover today. The
            // registration then drops out even without a salon filter.
            valid.SessionCount = 0;
            Assert.Null(Register.Edit(db, valid, planning));
            Assert.False(Member.IsValid(db, member));
            Assert.Empty(Ids(Register.GetValidationRegisters(db, member), valid, old));
        }
    }
}
