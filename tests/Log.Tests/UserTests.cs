/*
 * Database tests for users, activity logs and messages. Each is created through static Add
 * methods, then read back, filtered and removed. The fixture gives users fixed contact details and
 * a password, and Unique makes names and mobiles distinct, so searches in the shared database
 * return only this test's rows. Success is signalled by a null return, and failure by a non-null
 * return value, not a thrown exception.
 */
using System;
using System.Data;
using System.Linq;
using Log;
using Process;
using Xunit;

namespace Log.Tests
{
    [Collection("Database")]
    public class UserTests
    {
        private readonly DatabaseFixture fixture;
        private readonly Database db;

        public UserTests(DatabaseFixture fixture)
        {
            this.fixture = fixture;
            db = fixture.Database;
        }

        [Fact]
        public void AddThenGetByUserNameReadsTheUserAndItsPermissions()
        {
            User added = fixture.NewUser("Maryam", User.Permission.Login, User.Permission.AddMember);

            User read = User.GetByUserName(db, added.UserName);

            // Apart from UserName, these values are the fixed ones the fixture writes for every
            // user. The phones are compared through their ToString output.
            Assert.Equal(new object[] { added.UserName, "secret", "Maryam", "Staff", "staff@example.org", "021", "0912", User.UserType.Employee },
                new object[] { read.UserName, read.Password, read.FirstName, read.LastName, read.Email, read.HomePhone.ToString(), read.Mobile.ToString(), read.Type });
            // Permissions are stored as enum names, in the order they were given.
            Assert.Equal(new[] { "Login", "AddMember" }, read.Permissions);
            // By default FindPermissions matches if the user has any listed permission. With
            // "AND", every listed permission is required.
            Assert.True(read.FindPermissions(new[] { User.Permission.Backup, User.Permission.AddMember }));
            Assert.False(read.FindPermissions(new[] { User.Permission.Backup, User.Permission.AddMember }, "AND"));
            Assert.True(read.FindPermissions(new[] { User.Permission.Login, User.Permission.AddMember }, "AND"));
            Assert.False(read.FindPermissions(new[] { User.Permission.Backup }));
            Assert.Null(User.GetByUserName(db, "nobody"));
        }

        [Fact]
        public void EditChangePasswordGetUsersAndRemove()
        {
            User user = fixture.NewUser(fixture.Unique("Omid"));
            User other = fixture.NewUser(fixture.Unique("Parisa"));
            user.LastName = "Manager";
            // Permissions is a list of strings, so the enum value is added by name. A user created
            // without permissions ends up holding exactly "Report".
            user.Permissions.Add(User.Permission.Report.ToString());
            Assert.Null(User.Edit(db, user));
            user.Password = "changed";
            // The password is set after Edit and saved through ChangePassword. The read below
            // shows both changes.
            Assert.Null(User.ChangePassword(db, user));

            User read = User.GetByUserName(db, user.UserName);
            Assert.Equal(new object[] { "Manager", "changed", "Report" }, new object[] { read.LastName, read.Password, read.Permissions.Single() });
            // The arguments are user name, first name and last name, and a null one is not used as
            // a filter. The resulting table leaves out the Password column.
            DataTable found = User.GetUsers(db, null, user.FirstName, "Manager");
            Assert.Equal(new[] { user.UserName }, found.AsEnumerable().Select(r => r.Field<string>("UserName")));
            Assert.False(found.Columns.Contains("Password"));
            Assert.Equal(new[] { other.UserName }, User.GetUsers(db, other.UserName).AsEnumerable().Select(r => r.Field<string>("UserName")));

            Assert.Null(User.Remove(db, user));
            Assert.Null(User.GetByUserName(db, user.UserName));
        }

        [Fact]
        public void AddingATakenUserNameGivesTheException()
        {
            User user = fixture.NewUser("First");
            User twin = new User { UserName = user.UserName, Password = "x", HomePhone = Phone.Parse(""), Mobile = Phone.Parse("") };

            // A second user with a taken UserName makes Add return a non-null value, and the first
            // user's record is left as it was.
            Assert.NotNull(User.Add(db, twin));
            Assert.Equal("First", User.GetByUserName(db, user.UserName).FirstName);
        }

        [Fact]
        public void ActivitiesAreLoggedAndFoundByUserTableRecordAndRanges()
        {
            User user = fixture.NewUser("Logger");
            // The Edit is dated three days back at 09:15, and the Login is today at 18:00. The
            // date and time filters below each pick out one of them.
            Activity edit = new Activity { TableName = "Member", RecordedID = 12, Details = "edited", Type = LogType.Edit, Date = DatabaseFixture.Day(-3), Time = new Time(9, 15, 0) };
            Activity login = new Activity { Type = LogType.Login, Date = DatabaseFixture.Day(0), Time = new Time(18, 0, 0) };
            Assert.Null(Activity.Add(db, user, edit));
            Assert.Null(Activity.Add(db, user, login));

            Func<DataTable, int[]> types = t => t.AsEnumerable().Select(r => r.Field<int>("Type")).ToArray();
            // The Type column holds the LogType as an int. Rows come back with the older Edit
            // first.
            Assert.Equal(new[] { (int)LogType.Edit, (int)LogType.Login }, types(Activity.GetActivities(db, user)));
            DataTable byRecord = Activity.GetActivities(db, user, "Member", 12);
            Assert.Equal("edited", byRecord.Rows.Cast<DataRow>().Single().Field<string>("Details"));
            Assert.Equal(new[] { (int)LogType.Edit }, types(Activity.GetActivities(db, user, null, 0, DatabaseFixture.Day(-4), DatabaseFixture.Day(-2))));
            Assert.Equal(new[] { (int)LogType.Login }, types(Activity.GetActivities(db, user, null, 0, null, null, new Time(17, 0, 0), new Time(19, 0, 0))));
            // Starting from yesterday leaves only the Login activity, which was saved without a
            // TableName, so that column reads as null.
            Assert.Null(Activity.GetActivities(db, user, null, 0, DatabaseFixture.Day(-1)).Rows[0].Field<string>("TableName"));

            Assert.Null(Activity.Add(db, user, new Activity { TableName = "Cost", RecordedID = 7, Details = "cost", Type = LogType.Edit, Date = DatabaseFixture.Day(-9), Time = new Time(9, 0, 0) }));
            Assert.Null(Activity.Add(db, user, new Activity { TableName = "CostCenter", RecordedID = 7, Details = "centre", Type = LogType.Edit, Date = DatabaseFixture.Day(-9), Time = new Time(9, 0, 0) }));
            // A filter on "Cost" returns only the Cost row, not the CostCenter one, so TableName
            // must match exactly rather than by prefix.
            Assert.Equal("cost", Activity.GetActivities(db, user, "Cost", 7).Rows.Cast<DataRow>().Single().Field<string>("Details"));
        }

        [Fact]
        public void MessagesAddReadEditSearchAndRemove()
        {
            string mobile = fixture.Unique("0935");
            Message message = new Message
            {
                Type = MessageType.BirthDay, Reference = "Member", ReferenceId = 42, Value = "Happy birthday", DefaultId = "7",
                Parameter1 = "Sara", Parameter8 = "end", Mobile = mobile, GenerateDate = DatabaseFixture.Day(-1),
                GenerateTime = new Time(8, 0, 0), ExpireDate = DatabaseFixture.Day(5)
            };
            Message other = new Message { Type = MessageType.Info, Value = "Closed on Friday", Mobile = mobile, GenerateDate = DatabaseFixture.Day(0) };
            Assert.Null(Message.Add(db, message));
            Assert.Null(Message.Add(db, other));
            // Add writes the new key back into message.MessageId.
            Assert.NotEqual(0m, message.MessageId);

            Message read = Message.GeMessageByID(db, message.MessageId);
            // Parameters left unset, such as Parameter2, read back as empty strings. So do an
            // unset SentDate and SentReferenceId, and Expired and Sent read back false.
            Assert.Equal(new object[] { MessageType.BirthDay, "Member", 42, "Happy birthday", "7", "Sara", "", "end", mobile,
                    DatabaseFixture.Day(-1).ToString(), "08:00:00", DatabaseFixture.Day(5).ToString(), false, false, "", "" },
                new object[] { read.Type, read.Reference, read.ReferenceId, read.Value, read.DefaultId, read.Parameter1, read.Parameter2,
                    read.Parameter8, read.Mobile, read.GenerateDate.ToString(), read.GenerateTime.ToString(), read.ExpireDate.ToString(),
                    read.Expired, read.Sent, read.SentDate.ToString(), read.SentReferenceId });

            read.Sent = true;
            read.SentDate = DatabaseFixture.Day(0);
            read.SentTime = new Time(10, 5, 0);
            read.SentReferenceId = "ref-1";
            Assert.Null(Message.Edit(db, read));
            Message sent = Message.GeMessageByID(db, message.MessageId);
            Assert.Equal(new object[] { true, DatabaseFixture.Day(0).ToString(), "10:05:00", "ref-1" },
                new object[] { sent.Sent, sent.SentDate.ToString(), sent.SentTime.ToString(), sent.SentReferenceId });

            Func<DataTable, decimal[]> ids = t => t.AsEnumerable().Select(r => r.Field<decimal>("MessageId")).ToArray();
            // Every query filters on this test's unique mobile, so other messages in the database
            // don't appear. Matches are listed in MessageId order.
            Assert.Equal(new[] { message.MessageId, other.MessageId }, ids(Message.GetMessages(db, Mobile: mobile)));
            Assert.Equal(new[] { message.MessageId }, ids(Message.GetMessages(db, Mobile: mobile, Sent: true)));
            Assert.Equal(new[] { other.MessageId }, ids(Message.GetMessages(db, Mobile: mobile, Type: MessageType.Info)));
            // The positional arguments are type, reference, reference id and value text.
            // "birthday" finds "Happy birthday", so the value is matched as a substring.
            Assert.Equal(new[] { message.MessageId }, ids(Message.GetMessages(db, null, "Member", 42, "birthday", Mobile: mobile)));
            Assert.Equal(new[] { other.MessageId }, ids(Message.GetMessages(db, GenerateDateStart: DatabaseFixture.Day(0), Mobile: mobile)));
            Assert.Equal(new[] { message.MessageId }, ids(Message.GetMessages(db, SentDateStart: DatabaseFixture.Day(0), SentDateFinish: DatabaseFixture.Day(0), Mobile: mobile)));
            Message longer = new Message { Type = MessageType.Info, Reference = "MemberPlan", ReferenceId = 42, Value = "Plan ready", Mobile = mobile, GenerateDate = DatabaseFixture.Day(0) };
            Assert.Null(Message.Add(db, longer));
            // The "MemberPlan" message has the same ReferenceId but isn't returned for "Member",
            // so Reference must match exactly.
            Assert.Equal(new[] { message.MessageId }, ids(Message.GetMessages(db, null, "Member", 42, Mobile: mobile)));

            Assert.Null(Message.Remove(db, message));
            Assert.Null(Message.GeMessageByID(db, message.MessageId));
        }
    }
}
