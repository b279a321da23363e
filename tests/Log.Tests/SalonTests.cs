/*
 * Database tests for salon records, run through Salon's static Add, GetById, Edit and Remove. Each
 * test adds its own salon through the fixture, then checks the stored title or that the salon is
 * gone. Edit and Remove return null on success.
 */
using Log;
using Xunit;

namespace Log.Tests
{
    [Collection("Database")]
    public class SalonTests
    {
        private readonly DatabaseFixture fixture;
        private readonly Database db;

        public SalonTests(DatabaseFixture fixture)
        {
            this.fixture = fixture;
            db = fixture.Database;
        }

        [Fact]
        public void AddListsTheSalonAndGetByIdReadsIt()
        {
            Salon salon = fixture.NewSalon("Salon added");

            Assert.Equal("Salon added", Salon.GetById(db, salon.SalonId).Title);
        }

        [Fact]
        public void EditChangesTheTitle()
        {
            Salon salon = fixture.NewSalon("Salon to edit");
            salon.Title = "Salon edited";

            Assert.Null(Salon.Edit(db, salon));

            Assert.Equal("Salon edited", Salon.GetById(db, salon.SalonId).Title);
        }

        [Fact]
        public void RemoveDeletesTheSalonAndGetByIdThenGivesNull()
        {
            Salon salon = fixture.NewSalon("Salon to remove");

            Assert.Null(Salon.Remove(db, salon));

            // Once a salon is removed, GetById returns null instead of throwing.
            Assert.Null(Salon.GetById(db, salon.SalonId));
        }
    }
}
