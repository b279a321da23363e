/*
 * Tests the Lock type against the shared test database. They add locks tied to salons, read them
 * back through each lookup, edit them with and without a new salon list, and remove them. They
 * also hand a key to a member and take it back through LockHistory, then check GetLocksHistories
 * filters over records made with fixed days and times. Categories come from fixture.Unique, so
 * results can be narrowed to this test's own locks even though other tests write to the same
 * database.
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
    /// The collection name ties this class to DatabaseCollection, so xUnit passes in the one
    /// DatabaseFixture shared with the other test classes rather than building a new database.
    /// </summary>
    [Collection("Database")]
    public class LockTests
    {
        private readonly DatabaseFixture fixture;
        private readonly Database db;

        public LockTests(DatabaseFixture fixture)
        {
            this.fixture = fixture;
            db = fixture.Database;
        }

        /// <summary>
        /// Adds an enabled lock on COM3 at address 2 whose relay equals its number, and asserts the
        /// null return that these tests treat as success. With no salons given, an empty list is
        /// passed and the lock belongs to no salon.
        /// </summary>
        private Lock NewLock(string category, int number, params Salon[] salons)
        {
            Lock locker = new Lock { Category = category, Number = number, Port = "COM3", Address = 2, Relay = number, Enabled = true };
            Assert.Null(Lock.Add(db, locker, salons.ToList()));
            return locker;
        }

        /// <summary>
        /// Sorts the ids so the comparison does not depend on the order GetSalons returns. A null
        /// array counts as empty: salons with ids 12 and 10 give [10, 12], and null gives [].
        /// </summary>
        private static int[] SalonIds(Salon[] salons)
        {
            return (salons ?? new Salon[0]).Select(s => s.SalonId).OrderBy(i => i).ToArray();
        }

        [Fact]
        public void AddEditListAndRemoveWithTheirSalons()
        {
            // A unique category keeps GetList(db, category) below to just these two locks.
            string category = fixture.Unique("Men");
            Salon first = fixture.NewSalon("Lock salon 1"), second = fixture.NewSalon("Lock salon 2"), third = fixture.NewSalon("Lock salon 3");
            Lock locker = NewLock(category, 7, first, second);
            Lock other = NewLock(category, 8, third);
            Assert.NotEqual(0, locker.LockID);
            Assert.Equal(new[] { first.SalonId, second.SalonId }, SalonIds(locker.GetSalons(db)));

            Lock read = Lock.GetByID(db, locker.LockID);
            // Relay is 7 because NewLock sets it to the number. Busy is false because no key has
            // been handed out yet.
            Assert.Equal(new object[] { category, 7, "COM3", 2, 7, false, true },
                new object[] { read.Category, read.Number, read.Port, read.Address, read.Relay, read.Busy, read.Enabled });
            Assert.Equal(other.LockID, Lock.GetByNumberAndCategory(db, 8, category).LockID);
            Assert.Equal(new[] { locker.LockID, other.LockID }, Lock.GetList(db, category).Select(l => l.LockID));
            // Only other is listed for third, since locker was linked to first and second.
            Assert.Equal(new[] { other.LockID }, Lock.GetList(db, third).Select(l => l.LockID));
            Assert.Contains(category, Lock.GetCategories(db));

            read.Port = "COM4";
            // Passing a salon list replaces the lock's salons: afterwards only third is linked,
            // and first and second are gone.
            Assert.Null(Lock.Edit(db, read, new List<Salon> { third }));
            Assert.Equal(new[] { third.SalonId }, SalonIds(read.GetSalons(db)));
            read.Relay = 9;
            // Editing without a salon list leaves the links alone; the next line still finds only
            // third.
            Assert.Null(Lock.Edit(db, read));
            Assert.Equal(new[] { third.SalonId }, SalonIds(read.GetSalons(db)));
            Assert.Equal(new object[] { "COM4", 9 }, new object[] { Lock.GetByID(db, locker.LockID).Port, Lock.GetByID(db, locker.LockID).Relay });

            Assert.Null(Lock.Remove(db, read));
            Assert.Null(Lock.GetByID(db, locker.LockID));
            // After removal GetSalons gives null rather than an empty array, which is why SalonIds
            // accepts null.
            Assert.Null(read.GetSalons(db));
            Assert.Equal(new[] { other.LockID }, Lock.GetList(db, third).Select(l => l.LockID));
        }

        [Fact]
        public void ToStringPutsEveryLabelOnItsOwnLine()
        {
            // Splits the text on CRLF. Five lines are expected whatever the field values.
            string[] lines = new Lock { Category = "A", Number = 1, Port = "COM1", Relay = 2 }.ToString().Split("\r\n");

            Assert.Equal(5, lines.Length);
            // The last line is a fixed label, not built from any lock field.
            Assert.Equal("تحویل به عضو", lines[4]);
        }

        [Fact]
        public void AKeyHandedOutShowsBusyUntilItIsTakenBack()
        {
            string category = fixture.Unique("Women");
            Salon salon = fixture.NewSalon("Key salon");
            Lock locker = NewLock(category, 1, salon);
            Lock free = NewLock(category, 2, salon);
            Member member = fixture.NewMember("Key holder", false);

            int id;
            // A null return means success. The out parameter receives the id of the new history
            // record, so a non-zero id shows a record was written.
            Assert.Null(LockHistory.DeliveryLockToMember(db, member, locker, DatabaseFixture.Day(0), new Time(8, 30, 0), out id));
            Assert.NotEqual(0, id);
            Lock read = Lock.GetByID(db, locker.LockID);
            Assert.True(read.Busy);
            Assert.Equal(DatabaseFixture.Day(0).ToString(), read.Date.ToString());
            // Busy belongs to each lock separately, so the second lock in the same salon stays
            // free.
            Assert.False(Lock.GetByID(db, free.LockID).Busy);
            Assert.Equal(member.MemberId, Lock.GetMember(db, locker).MemberId);
            Assert.Equal(new[] { locker.LockID }, Lock.GetDelivredLocks(db, member).Select(l => l.LockID));
            Assert.Equal(new[] { locker.LockID }, Lock.GetDelivredLocks(db, null, category, salon).Select(l => l.LockID));
            // A category with no handed-out keys gives null, not an empty array.
            Assert.Null(Lock.GetDelivredLocks(db, member, fixture.Unique("Other")));

            // Taking the key back at 10:00 writes a second history record, whose id replaces the
            // first in id.
            Assert.Null(LockHistory.DeliveryLockFromMember(db, member, locker, DatabaseFixture.Day(0), new Time(10, 0, 0), out id));
            Assert.NotEqual(0, id);
            Assert.False(Lock.GetByID(db, locker.LockID).Busy);
            Assert.Null(Lock.GetMember(db, locker));
            Assert.Null(Lock.GetDelivredLocks(db, member));
        }

        [Fact]
        public void GetLocksHistoriesFilters()
        {
            string category = fixture.Unique("Staff");
            // This lock has no salons; the history filters below do not need one.
            Lock locker = NewLock(category, 3);
            Member member = fixture.NewMember(fixture.Unique("Locker user"), true, m => m.LastName = fixture.Unique("Lockwood"));
            int id;
            // Hand-out two days ago at 08:30 and return today at 18:15 give two records. Their
            // Type is false for the hand-out and true for the return.
            LockHistory.DeliveryLockToMember(db, member, locker, DatabaseFixture.Day(-2), new Time(8, 30, 0), out id);
            LockHistory.DeliveryLockFromMember(db, member, locker, DatabaseFixture.Day(0), new Time(18, 15, 0), out id);
            // Reads the Type column in row order, so [false, true] also checks that the hand-out
            // comes before the return.
            Func<DataTable, bool[]> types = t => t.AsEnumerable().Select(r => r.Field<bool>("Type")).ToArray();

            Assert.Equal(new[] { false, true }, types(LockHistory.GetLocksHistories(db, member.CardId)));
            Assert.Equal(new[] { false, true }, types(LockHistory.GetLocksHistories(db, null, member.FirstName, member.LastName, new Gender(true), category, locker)));
            Assert.Equal(new[] { true }, types(LockHistory.GetLocksHistories(db, member.CardId, Type: Delivery_Type.FromMember)));
            // With Busy false, the ToMember filter still keeps the hand-out, since the lock is
            // free again.
            Assert.Equal(new[] { false }, types(LockHistory.GetLocksHistories(db, member.CardId, Type: Delivery_Type.ToMember, Busy: false)));
            // A LastDate of yesterday keeps the record from two days ago. A StartDate of yesterday
            // keeps only today's return.
            Assert.Equal(new[] { false }, types(LockHistory.GetLocksHistories(db, member.CardId, LastDate: DatabaseFixture.Day(-1).ToString())));
            Assert.Equal(new[] { true }, types(LockHistory.GetLocksHistories(db, member.CardId, StartDate: DatabaseFixture.Day(-1).ToString())));
            // Hours 8 to 17 keep 08:30 but not 18:15, while 18 to 18 keeps 18:15. The upper bound
            // is therefore inclusive of the whole hour.
            Assert.Equal(new[] { false }, types(LockHistory.GetLocksHistories(db, member.CardId, HoursFrom: 8, HoursTo: 17)));
            Assert.Equal(new[] { true }, types(LockHistory.GetLocksHistories(db, member.CardId, HoursFrom: 18, HoursTo: 18)));
            // This member is a man, so a women filter leaves an empty table.
            Assert.Empty(types(LockHistory.GetLocksHistories(db, member.CardId, Gender: new Gender(false))));
        }
    }
}
