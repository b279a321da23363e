/*
 * Runs the administration calls of Database (connection check, existence, backup, restore, login
 * creation and command creation) against the server that DatabaseFixture gives, shared by every
 * test of the Database collection. Each test gets uniquely named databases through NewName, which
 * records every name so that Dispose can drop it with FORCE, together with the logins a test lists
 * and its temporary backup file. Salons serve as the data a test can see: a test adds titles, runs
 * the call under test, then compares the titles that Salon.GetList returns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Log;
using Xunit;

namespace Log.Tests
{
    /// <summary>
    /// Each test works on databases of its own, dropped at its end with the logins it made.
    /// </summary>
    [Collection("Database")]
    public class AdminTests : IDisposable
    {
        private readonly DatabaseFixture fixture;
        private readonly List<string> databases = new List<string>();
        private readonly List<string> logins = new List<string>();
        /// <summary>
        /// Path.GetTempFileName creates an empty file at once, so each test instance owns one
        /// backup path, and Dispose deletes it even when the test never wrote to it.
        /// </summary>
        private readonly string backup = Path.GetTempFileName();

        public AdminTests(DatabaseFixture fixture)
        {
            this.fixture = fixture;
        }

        public void Dispose()
        {
            foreach (string name in databases)
                fixture.Run(null, "DROP DATABASE IF EXISTS \"" + name + "\" WITH (FORCE)");
            foreach (string login in logins)
                fixture.Run(null, "DROP ROLE IF EXISTS \"" + login + "\"");
            File.Delete(backup);
        }

        private string NewName()
        {
            // The "N" format gives 32 hex digits with no dashes, so every name is a plain
            // lower-case identifier that needs no escaping in the DROP statement.
            string name = "log_admin_" + Guid.NewGuid().ToString("N");
            databases.Add(name);
            return name;
        }

        private Database NewDatabase(params string[] salons)
        {
            string name = NewName();
            fixture.CreateDatabase(name);
            Database database = new Database(fixture.Server, name, Environment.UserName, "");
            foreach (string title in salons)
                Assert.Null(Salon.Add(database, new Salon { Title = title }));
            return database;
        }

        private static string[] Titles(Database database)
        {
            // GetList gives null when it fails, so the empty array makes a failed read show up as
            // a mismatch of titles rather than a null reference.
            return (Salon.GetList(database) ?? new Salon[0]).Select(s => s.Title).ToArray();
        }

        [Fact]
        public void CheckConnectionAndIsExist()
        {
            string host = fixture.Server.Split(',')[0];

            Assert.Null(fixture.Database.CheckConnection());
            // Port 1 on the same host is expected to refuse the connection, so CheckConnection
            // must give an error object rather than null.
            Assert.NotNull(new Database(host + ",1", fixture.Name, Environment.UserName, "").CheckConnection());
            Assert.NotNull(new Database(fixture.Server, "log_missing_" + Guid.NewGuid().ToString("N"), Environment.UserName, "").CheckConnection());
            Assert.True(Database.IsExist(fixture.Server, fixture.Name));
            Assert.False(Database.IsExist(fixture.Server, "log_missing_" + Guid.NewGuid().ToString("N")));
        }

        [Fact]
        public void BackUpThenRestoreBringsTheBackedUpSalonsBack()
        {
            Database database = NewDatabase("Kept");
            Assert.Null(database.BackUp(backup));
            // This salon exists only after the backup, so finding just Kept afterwards shows that
            // Restore replaced the data instead of merging it.
            Assert.Null(Salon.Add(database, new Salon { Title = "Added after the backup" }));

            Assert.True(database.Restore(backup));

            Assert.Equal(new[] { "Kept" }, Titles(database));
        }

        [Fact]
        public void RestoreIntoANewDatabase()
        {
            Assert.Null(NewDatabase("Copied").BackUp(backup));
            string name = NewName();

            // The restore goes through the fixture's own database because the target does not
            // exist yet; the last argument is a folder for the data files.
            Assert.True(fixture.Database.Restore(fixture.Server, name, backup, Path.GetTempPath()));

            Assert.True(Database.IsExist(fixture.Server, name));
            Assert.Equal(new[] { "Copied" }, Titles(new Database(fixture.Server, name, Environment.UserName, "")));
        }

        [Fact]
        public void RestoreOfAFileThatIsNoBackupFails()
        {
            File.WriteAllText(backup, "not a backup");

            Assert.False(NewDatabase().Restore(backup));
        }

        [Fact]
        public void CreateLoginLetsTheNewUserReadTheDatabase()
        {
            Database database = NewDatabase("Owned");
            string login = "log_login_" + Guid.NewGuid().ToString("N");
            logins.Add(login);
            // The password holds a quote, so the test also checks that the quoting in the login
            // statement survives.
            Database asLogin = new Database(fixture.Server, database.DatabaseName, login, "pass'word");
            // Before the login exists, connecting as it fails and GetList gives null.
            Assert.Null(Salon.GetList(asLogin));

            Assert.True(database.CreateLogin(fixture.Server, database.DatabaseName, login, "pass'word"));

            Assert.Equal(new[] { "Owned" }, Titles(asLogin));
            // A second CreateLogin for the same name must give false, since the role already
            // exists.
            Assert.False(database.CreateLogin(fixture.Server, database.DatabaseName, login, "again"));
        }

        [Fact]
        public void CreateCommandGivesACommandOnTheDatabasesConnection()
        {
            Database database = NewDatabase("Through a command");
            SqlCommand command = database.CreateCommand();
            command.CommandText = "GetSalons";
            command.CommandType = CommandType.StoredProcedure;

            DataTable table = new DataTable();
            new SqlDataAdapter(command).Fill(table);

            Assert.Equal("Through a command", table.Rows.Cast<DataRow>().Single().Field<string>("Title"));
        }
    }
}
