using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading;
using Log;
using Process;
using Xunit;

namespace Log.Tests
{
    /// <summary>
    /// Makes a fresh database for the run from src/Schema.sql on the server named by LOG_SERVER,
    /// and drops it at the end. Every test class shares it.
    /// </summary>
    public class DatabaseFixture : IDisposable
    {
        public readonly string Server = Environment.GetEnvironmentVariable("LOG_SERVER") ?? "127.0.0.1,55432";
        public readonly string Name = "log_test_" + Guid.NewGuid().ToString("N");
        public readonly Database Database;

        public DatabaseFixture()
        {
            Run(null, "CREATE DATABASE \"" + Name + "\"");
            Run(Name, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Schema.sql")));
            Database = new Database(Server, Name, Environment.UserName, "");
        }

        public void Run(string database, string sql)
        {
            string catalog = database == null ? "" : "Initial Catalog=" + database + ";";
            using (SqlConnection connection = new SqlConnection("Data Source=" + Server + ";" + catalog + "Integrated Security=True"))
            {
                connection.Open();
                using (SqlCommand command = new SqlCommand(sql, connection))
                    command.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            Run(null, "DROP DATABASE IF EXISTS \"" + Name + "\" WITH (FORCE)");
        }

        private static int counter;

        public string Unique(string prefix)
        {
            return prefix + Interlocked.Increment(ref counter);
        }

        /// <summary>
        /// Adds a member with every field Member.Add reads; set changes the member before it is added.
        /// </summary>
        public Member NewMember(string firstName, bool man = true, Action<Member> set = null)
        {
            Member member = new Member
            {
                CardId = Unique("card"), FirstName = firstName, LastName = "Last", FatherName = "Father",
                BirthDay = new Date(1370, 5, 20), MarriageDate = new Date(), NationalId = Unique("national"),
                Enabled = true, Gender = new Gender(man), HomePhone = Phone.Parse("021"), Mobile = Phone.Parse("0912"),
                ExpirationDate = new Date()
            };
            if (set != null)
                set(member);
            Assert.Null(Member.Add(Database, member));
            Assert.NotEqual(0, member.MemberId);
            return member;
        }

        public Salon NewSalon(string title)
        {
            Assert.Null(Salon.Add(Database, new Salon { Title = title }));
            return Salon.GetList(Database).Single(s => s.Title == title);
        }
    }

    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture>
    {
    }
}
