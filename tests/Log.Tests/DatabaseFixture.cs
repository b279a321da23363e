using System;
using System.Data;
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
            CreateDatabase(Name);
            Database = new Database(Server, Name, Environment.UserName, "");
        }

        public void CreateDatabase(string name)
        {
            Run(null, "CREATE DATABASE \"" + name + "\"");
            Run(name, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Schema.sql")));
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

        /// <summary>
        /// The values of the column that are among the given ones, in the table's order; none for a
        /// null table. Tests share one database, so they look only at the rows they made.
        /// </summary>
        public static T[] Among<T>(DataTable table, string column, params T[] among)
        {
            return table == null ? new T[0] : table.AsEnumerable().Select(r => r.Field<T>(column)).Where(among.Contains).ToArray();
        }

        /// <summary>
        /// Today moved by the given number of days.
        /// </summary>
        public static Date Day(int offset)
        {
            Date day = Date.Now();
            day.Increment(offset);
            return day;
        }

        public Planning NewPlanning(Salon salon, string sport = "Sport", string coach = "Coach", bool? gender = null, int validity = 0, int max = 3)
        {
            Planning planning = new Planning
            {
                Title = Unique("Planning"), Sport = sport, Coach = coach, Gender = new Gender(gender), Validity = validity,
                Max = max, Cost = 100, Enabled = true
            };
            Assert.Null(Planning.Add(Database, planning, salon));
            return planning;
        }

        /// <summary>
        /// A registration from today + from to today + to, registered on its first day.
        /// </summary>
        public Register NewRegister(Member member, Planning planning, int from, int to, int sessions = 10, decimal cost = 100, decimal discount = 0)
        {
            Register register = new Register
            {
                RegisterDate = Day(from), StartDate = Day(from), DateOut = Day(to), LogDate = Day(from), SessionCount = sessions,
                Number = sessions, Cost = cost, Discount = discount
            };
            Assert.Null(Register.Add(Database, register, planning, member));
            return register;
        }

        public User NewUser(string firstName, params User.Permission[] permissions)
        {
            User user = new User
            {
                UserName = Unique("user"), Password = "secret", FirstName = firstName, LastName = "Staff",
                Email = "staff@example.org", HomePhone = Phone.Parse("021"), Mobile = Phone.Parse("0912")
            };
            user.Permissions.AddRange(permissions.Select(p => p.ToString()));
            Assert.Null(User.Add(Database, user));
            return user;
        }

        public Account NewAccount(string title)
        {
            Account account = new Account { Title = title };
            Assert.Null(Account.Add(Database, account));
            return account;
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
