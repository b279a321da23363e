using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Log;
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
