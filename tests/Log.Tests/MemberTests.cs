/*
 * Tests Member, Presentation, FingerPrint and Plan against the shared database. Each test makes
 * rows through the fixture or the type's Add, reads them back through the type's lookups, then
 * edits or removes them and reads again. Add, Edit and Remove signal success with null, and a
 * lookup of a missing row gives null. Pictures are compared only by bitmap size, which is enough
 * to show a stored image came back.
 */
using System;
using System.Drawing;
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
    public class MemberTests
    {
        private readonly DatabaseFixture fixture;
        private readonly Database db;

        public MemberTests(DatabaseFixture fixture)
        {
            this.fixture = fixture;
            db = fixture.Database;
        }

        /// <summary>
        /// Adds the presentation and then finds it by title in the full list to obtain its id.
        /// Single fails if two presentations share a title, so each test passes its own title.
        /// </summary>
        private Presentation NewPresentation(string title)
        {
            Assert.Null(Presentation.Add(db, new Presentation { Title = title }));
            return Presentation.GetList(db).Single(p => p.Title == title);
        }

        [Fact]
        public void AddThenEveryLookupReadsTheMemberBack()
        {
            Presentation presentation = NewPresentation("Friend");
            // The callback fills every optional field before Add runs, so the read-back below
            // covers the whole member.
            Member added = fixture.NewMember("Sara", false, m =>
            {
                // A 3 by 2 bitmap gives a distinctive size to check after the round trip.
                m.Picture = new Bitmap(3, 2);
                m.MarriageDate = new Date(1395, 1, 2);
                m.JobTitle = "Teacher";
                m.Address = "Street 1";
                m.Reagent = "Ali";
                m.Description = "Notes";
                m.Email = "sara@example.org";
                m.Insurance = "Ins-1";
                m.ExpirationDate = new Date(1404, 12, 29);
                // Seven is just a value to read back; no group row is made for it.
                m.GroupID = 7;
                m.PresentationID = presentation.PresentationId;
            });

            Member read = Member.GetMemberById(db, added.MemberId);

            Assert.Equal(added.CardId, read.CardId);
            Assert.Equal("Sara", read.FirstName);
            Assert.Equal("Last", read.LastName);
            Assert.Equal("Father", read.FatherName);
            Assert.Equal("1370/05/20", read.BirthDay.ToString());
            Assert.Equal("1395/01/02", read.MarriageDate.ToString());
            // The test never sets Date, yet it reads back as today, so adding a member stamps the
            // current date.
            Assert.Equal(Date.Now().ToString(), read.Date.ToString());
            Assert.Equal(added.NationalId, read.NationalId);
            Assert.True(read.Enabled);
            Assert.False(read.Gender.ToBoolean());
            // Only the size is compared, because pixels of a blank bitmap say nothing more.
            Assert.Equal(new Size(3, 2), read.Picture.Size);
            Assert.Equal("Teacher", read.JobTitle);
            Assert.Equal("021", read.HomePhone.ToString());
            Assert.Equal("0912", read.Mobile.ToString());
            Assert.Equal("Street 1", read.Address);
            Assert.Equal("Ali", read.Reagent);
            Assert.Equal("Notes", read.Description);
            Assert.Equal("sara@example.org", read.Email);
            Assert.Equal("Ins-1", read.Insurance);
            Assert.Equal("1404/12/29", read.ExpirationDate.ToString());
            // ShopEnabled was never set, so it reads back false.
            Assert.False(read.ShopEnabled);
            Assert.Equal(7, read.GroupID);
            Assert.Equal(presentation.PresentationId, read.PresentationID);
            // CardId and NationalId come from fixture.Unique, so each lookup can match only this
            // member.
            Assert.Equal(added.MemberId, Member.GetByCardId(db, added.CardId).MemberId);
            Assert.Equal(added.MemberId, Member.GetByNationalId(db, added.NationalId).MemberId);
        }

        [Fact]
        public void AMemberWithoutGroupOrPresentationOrPictureReadsBackNulls()
        {
            // NewMember sets no group, presentation or picture. These read back as null, not as
            // zero or an empty image.
            Member read = Member.GetMemberById(db, fixture.NewMember("Plain").MemberId);

            Assert.Null(read.GroupID);
            Assert.Null(read.PresentationID);
            Assert.Null(read.Picture);
        }

        [Fact]
        public void EditChangesWhatItSends()
        {
            // Four fields of different kinds change before Edit: a string, a phone, a flag and a
            // nullable id.
            Member member = fixture.NewMember("Before");
            member.FirstName = "After";
            member.Mobile = Phone.Parse("0935");
            member.ShopEnabled = true;
            member.GroupID = 3;

            Assert.Null(Member.Edit(db, member));

            Member read = Member.GetMemberById(db, member.MemberId);
            Assert.Equal("After", read.FirstName);
            Assert.Equal("0935", read.Mobile.ToString());
            Assert.True(read.ShopEnabled);
            Assert.Equal(3, read.GroupID);
        }

        [Fact]
        public void RemoveTakesTheMemberWithItsPrintsAndPlans()
        {
            Member member = fixture.NewMember("Leaving");
            // A fingerprint and a plan are attached first, so the asserts after Remove can show
            // they go with the member.
            Assert.Null(FingerPrint.Add(db, member, new FingerPrint { Number = 1, Data = "x", Quality = 50 }));
            Assert.Null(Plan.Add(db, member, new Plan { RegisterDate = Date.Now() }));

            Assert.Null(Member.Remove(db, member));

            Assert.Null(Member.GetMemberById(db, member.MemberId));
            // After removal both lists come back as empty tables rather than null.
            Assert.Empty(FingerPrint.GetFingerPrints(db, member).Rows);
            Assert.Empty(Plan.GetPlans(db, member).Rows);
        }

        [Fact]
        public void EmptyCardOrNationalIdGivesNullAndGenerateCardGivesFourteenDigits()
        {
            // An empty card id, a null national id and an unknown card all give null instead of
            // throwing.
            Assert.Null(Member.GetByCardId(db, ""));
            Assert.Null(Member.GetByNationalId(db, null));
            Assert.Null(Member.GetByCardId(db, "no such card"));
            // Only the format is checked: exactly fourteen decimal digits, nothing else in the
            // string.
            Assert.Matches("^[0-9]{14}$", Member.GenerateCard());
        }

        [Fact]
        public void PresentationAddListGetAndEdit()
        {
            Presentation presentation = NewPresentation("Radio");
            // Reads back through GetById, which NewPresentation did not use, so both lookups are
            // exercised.
            Assert.Equal("Radio", Presentation.GetById(db, presentation.PresentationId).Title);

            presentation.Title = "Television";
            Assert.Null(Presentation.Edit(db, presentation));

            Assert.Equal("Television", Presentation.GetById(db, presentation.PresentationId).Title);
        }

        [Fact]
        public void PresentationRemove()
        {
            Presentation presentation = NewPresentation("Unused");

            // This presentation belongs to no member, so removing it succeeds.
            Assert.Null(Presentation.Remove(db, presentation));

            Assert.Null(Presentation.GetById(db, presentation.PresentationId));
        }

        [Fact]
        public void FingerPrintsAddListRemoveAndRemoveAll()
        {
            Member member = fixture.NewMember("Prints");
            FingerPrint first = new FingerPrint { Number = 1, Data = "first", Quality = 80 };
            FingerPrint second = new FingerPrint { Number = 2, Data = "second", Quality = 60 };
            Assert.Null(FingerPrint.Add(db, member, first));
            Assert.Null(FingerPrint.Add(db, member, second));
            // Add fills FingerPrintId on the object passed in.
            Assert.NotEqual(0, first.FingerPrintId);

            FingerPrint read = FingerPrint.GetById(db, first.FingerPrintId);
            // MemberId on the stored print links it to the member it was added for.
            Assert.Equal(new object[] { 1, "first", 80, member.MemberId }, new object[] { read.Number, read.Data, read.Quality, read.MemberId });
            // GetList returns prints of every member in the database, so only membership is
            // checked.
            Assert.Contains(FingerPrint.GetList(db), f => f.FingerPrintId == second.FingerPrintId);
            Assert.Equal(2, FingerPrint.GetFingerPrints(db, member).Rows.Count);

            Assert.Null(FingerPrint.Remove(db, first));
            Assert.Null(FingerPrint.GetById(db, first.FingerPrintId));
            // Removing the first print leaves exactly one row for this member.
            Assert.Single(FingerPrint.GetFingerPrints(db, member).Rows);

            // RemoveAll deletes the member's remaining prints in one call.
            Assert.Null(FingerPrint.RemoveAll(db, member));
            Assert.Empty(FingerPrint.GetFingerPrints(db, member).Rows);
        }

        [Fact]
        public void PlanAddGetEditAndRemove()
        {
            Member member = fixture.NewMember("Planned");
            // Only Picture1 and Picture5 are set, each with a different size, so a swap between
            // slots would be caught.
            Plan plan = new Plan
            {
                RegisterDate = Date.Now(), SportHistory = 3, SportHistoryDescription = "Swimming", SupplementHistory = true,
                Target = "Strength", Length = 180, Weigh = 75, ChestSize = 100, LeftWristSize = 17, HeartBeat = 70,
                TotalBodyWater = 55, UseSicknessType = "None", FoodSensitivity = true, Description = "Plan",
                Picture1 = new Bitmap(4, 4), Picture5 = new Bitmap(2, 5)
            };

            Assert.Null(Plan.Add(db, member, plan));
            Assert.NotEqual(0, plan.PlanId);

            Plan read = Plan.GetById(db, plan.PlanId);
            Assert.Equal(new object[] { 3, "Swimming", true, "Strength", 180, 75, 100, 17, 70, 55, "None", true, "Plan" },
                new object[] { read.SportHistory, read.SportHistoryDescription, read.SupplementHistory, read.Target, read.Length,
                    read.Weigh, read.ChestSize, read.LeftWristSize, read.HeartBeat, read.TotalBodyWater, read.UseSicknessType,
                    read.FoodSensitivity, read.Description });
            Assert.Equal(new Size(4, 4), read.Picture1.Size);
            Assert.Equal(new Size(2, 5), read.Picture5.Size);
            // A picture slot that was never set reads back as null.
            Assert.Null(read.Picture2);
            // This member has just one plan, so row 0 of GetPlans must be it.
            Assert.Equal(plan.PlanId, Plan.GetPlans(db, member).Rows[0].Field<int>("PlanId"));
            Assert.Equal(member.MemberId, read.GetMember(db).MemberId);

            read.Weigh = 72;
            // Setting Picture1 to null and editing clears that stored picture while leaving
            // Picture5 as it was.
            read.Picture1 = null;
            Assert.Null(Plan.Edit(db, read));
            Plan edited = Plan.GetById(db, plan.PlanId);
            Assert.Equal(72, edited.Weigh);
            Assert.Null(edited.Picture1);
            Assert.Equal(new Size(2, 5), edited.Picture5.Size);

            Assert.Null(Plan.Remove(db, plan));
            Assert.Null(Plan.GetById(db, plan.PlanId));
        }
    }
}
