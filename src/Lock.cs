/*
 * Manages lock records and their links to salons through stored procedures, and builds Lock
 * objects from query rows. Add, Edit and Remove return the CommandResult's Exception rather than
 * throwing, while reads return null when the query fails or does not yield the expected rows.
 * Every read that builds a Lock maps the same eight columns and then runs a separate GetKey query
 * for that lock. When that query returns exactly one row, Date is parsed from it and Busy is
 * forced to true, overriding the stored flag. Salon links are written one row per salon after an
 * insert; an update with salons clears the links and writes them again, and a delete clears them.
 */
using Process;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace Log
{
    /// <summary>
    /// A plain data holder whose static methods take the Database to use on every call; the object
    /// keeps no connection state.
    /// </summary>
    public class Lock
    {
        /// <summary>
        /// Zero on a new object until Add reads back the inserted id; AddSalons, ClearLockSalons,
        /// GetSalons and the key lookup all key on it.
        /// </summary>
        public int LockID { get; set; }
        public string Category { get; set; }
        public int Number { get; set; }
        public string Port { get; set; }
        public int Address { get; set; }
        public int Relay { get; set; }
        /// <summary>
        /// Loaded from the Busy column, then set to true by the read methods whenever GetKey
        /// returns exactly one row, so it can differ from the stored value.
        /// </summary>
        public bool Busy { get; set; }
        public bool Enabled { get; set; }
        /// <summary>
        /// Set only when GetKey returns exactly one row; otherwise it keeps the default value of
        /// Date.
        /// </summary>
        public Date Date { get; set; }
        public bool IsBusy { get; set; }
        /// <summary>
        /// Inserts the lock. Only when the insert returns exactly one row does it record the new id
        /// and link the given salons. Salons must be non-null on that path because AddSalons reads
        /// its Count.
        /// </summary>
        public static Exception Add(Database Database, Lock Lock, List<Salon> Salons)
        {
            List<SqlParameter> Parameters = new List<SqlParameter>();
            Parameters.Add(new SqlParameter("@Category", Lock.Category));
            Parameters.Add(new SqlParameter("@Number", Lock.Number));
            Parameters.Add(new SqlParameter("@Port", Lock.Port));
            Parameters.Add(new SqlParameter("@Address", Lock.Address));
            Parameters.Add(new SqlParameter("@Relay", Lock.Relay));
            Parameters.Add(new SqlParameter("@Busy", Lock.Busy));
            Parameters.Add(new SqlParameter("@Enabled", Lock.Enabled));
            CommandResult Result = Database.Execute("AddNewLock", System.Data.CommandType.StoredProcedure, true, Parameters);
            if (Result != null && Result.Exception == null && Result.DataTable != null && Result.DataTable.Rows.Count == 1)
            {
                // The id is unboxed as decimal and then narrowed to int. It must be set before
                // AddSalons because each link row is written with this.LockID.
                Lock.LockID = (int)Result.DataTable.Rows[0].Field<decimal>("LockId");
                Lock.AddSalons(Database, Salons);
            }
            // A null result is reported as null, the same as success; failures inside AddSalons
            // are not reflected in the return value.
            return Result != null ? Result.Exception : null;
        }
        /// <summary>
        /// A full update that also replaces the salon links; the links are left alone if the update
        /// returns no result or reports an exception.
        /// </summary>
        public static Exception Edit(Database Database, Lock Lock, List<Salon> Salons)
        {
            List<SqlParameter> Parameters = new List<SqlParameter>();
            Parameters.Add(new SqlParameter("@LockID", Lock.LockID));
            Parameters.Add(new SqlParameter("@Category", Lock.Category));
            Parameters.Add(new SqlParameter("@Number", Lock.Number));
            Parameters.Add(new SqlParameter("@Port", Lock.Port));
            Parameters.Add(new SqlParameter("@Address", Lock.Address));
            Parameters.Add(new SqlParameter("@Relay", Lock.Relay));
            Parameters.Add(new SqlParameter("@Busy", Lock.Busy));
            Parameters.Add(new SqlParameter("@Enabled", Lock.Enabled));
            CommandResult Result = Database.Execute("EditLock", System.Data.CommandType.StoredProcedure, false, Parameters);
            if (Result != null && Result.Exception == null)
            {
                // Clearing runs before adding; the reverse order would run the clear procedure
                // after the new links were written.
                Lock.ClearLockSalons(Database);
                Lock.AddSalons(Database, Salons);
            }
            return Result != null ? Result.Exception : null;
        }
        /// <summary>
        /// Sends the same update as the overload above but leaves the lock's salon links untouched.
        /// </summary>
        public static Exception Edit(Database Database, Lock Lock)
        {
            List<SqlParameter> Parameters = new List<SqlParameter>();
            Parameters.Add(new SqlParameter("@LockID", Lock.LockID));
            Parameters.Add(new SqlParameter("@Category", Lock.Category));
            Parameters.Add(new SqlParameter("@Number", Lock.Number));
            Parameters.Add(new SqlParameter("@Port", Lock.Port));
            Parameters.Add(new SqlParameter("@Address", Lock.Address));
            Parameters.Add(new SqlParameter("@Relay", Lock.Relay));
            Parameters.Add(new SqlParameter("@Busy", Lock.Busy));
            Parameters.Add(new SqlParameter("@Enabled", Lock.Enabled));
            CommandResult Result = Database.Execute("EditLock", System.Data.CommandType.StoredProcedure, false, Parameters);
            return Result != null ? Result.Exception : null;
        }
        /// <summary>
        /// Returns the Category strings from GetLockCategories in row order, or null when the query
        /// fails or yields no rows.
        /// </summary>
        public static string[] GetCategories(Database Database)
        {
            CommandResult Result = Database.Execute("GetLockCategories", System.Data.CommandType.StoredProcedure, true, null);
            if (Result != null && Result.Exception == null && Result.DataTable != null && Result.DataTable.Rows.Count > 0)
            {
                List<string> Categories = new List<string>();
                for (int i = 0; i < Result.DataTable.Rows.Count; i++)
                {
                    Categories.Add(Result.DataTable.Rows[i].Field<string>("Category"));
                }
                return Categories.ToArray();
            }
            return null;
        }
        /// <summary>
        /// Makes one AddNewLockSalon call per salon using this.LockID. Each call's result is
        /// discarded, so a failed link neither stops the loop nor reaches the caller. An empty list
        /// writes nothing.
        /// </summary>
        private void AddSalons(Database Database, List<Salon> Salons)
        {
            for (int i = 0; i < Salons.Count; i++)
            {
                List<SqlParameter> Parameters = new List<SqlParameter>();
                Parameters.Add(new SqlParameter("@SalonID", Salons[i].SalonId));
                Parameters.Add(new SqlParameter("@LockID", this.LockID));
                Database.Execute("AddNewLockSalon", System.Data.CommandType.StoredProcedure, false, Parameters);
            }
        }
        /// <summary>
        /// Lists locks, filtered by category only when one is given; with null the procedure
        /// receives no parameters. Each returned lock costs one more GetKey query, so a result of
        /// 20 locks runs 21 procedure calls.
        /// </summary>
        public static Lock[] GetList(Database Database, string Category = null)
        {
            List<SqlParameter> Parameters = new List<SqlParameter>();
            if (Category != null)
                Parameters.Add(new SqlParameter("@Category", Category));
            CommandResult Result = Database.Execute("GetLocks", System.Data.CommandType.StoredProcedure, true, Parameters);
            if (Result != null && Result.Exception == null && Result.DataTable != null && Result.DataTable.Rows.Count > 0)
            {
                List<Lock> Locks = new List<Lock>();
                for (int i = 0; i < Result.DataTable.Rows.Count; i++)
                {
                    Lock Lock = new Lock();
                    // LockId is read as int here but as decimal after the insert in Add, so each
                    // procedure's column type must match its read.
                    Lock.LockID = Result.DataTable.Rows[i].Field<int>("LockId");
                    Lock.Category = Result.DataTable.Rows[i].Field<string>("Category");
                    Lock.Number = Result.DataTable.Rows[i].Field<int>("Number");
                    Lock.Port = Result.DataTable.Rows[i].Field<string>("Port");
                    Lock.Address = Result.DataTable.Rows[i].Field<int>("Address");
                    Lock.Relay = Result.DataTable.Rows[i].Field<int>("Relay");
                    Lock.Busy = Result.DataTable.Rows[i].Field<bool>("Busy");
                    Lock.Enabled = Result.DataTable.Rows[i].Field<bool>("Enabled");
                    List<SqlParameter> KeyParameters = new List<SqlParameter>();
                    KeyParameters.Add(new SqlParameter("@LockID", Lock.LockID));
                    // Exactly one GetKey row sets Date from its Date string and forces Busy to
                    // true. For example, a lock stored with Busy false and one key row comes back
                    // with Busy true, while zero or two rows keep it false.
                    CommandResult KeyResult = Database.Execute("GetKey", System.Data.CommandType.StoredProcedure, true, KeyParameters);

                    if (KeyResult != null && KeyResult.Exception == null && KeyResult.DataTable != null && KeyResult.DataTable.Rows.Count == 1)
                    {
                        // The Date column is read as a string and handed to Process.Date.Parse, so
                        // the key row must carry that column as text.
                        Lock.Date = Process.Date.Parse(KeyResult.DataTable.Rows[0].Field<string>("Date"));
                        Lock.Busy = true;
                    }
                    Locks.Add(Lock);
                }
                return Locks.ToArray();
            }
            return null;
        }
        /// <summary>
        /// Uses the same mapping as the category overload but selects by salon; a null Salon sends
        /// no parameter to GetLocksBySalon.
        /// </summary>
        public static Lock[] GetList(Database Database, Salon Salon)
        {
            List<SqlParameter> Parameters = new List<SqlParameter>();
            if (Salon != null)
                Parameters.Add(new SqlParameter("@SalonId", Salon.SalonId));
            CommandResult Result = Database.Execute("GetLocksBySalon", System.Data.CommandType.StoredProcedure, true, Parameters);
            if (Result != null && Result.Exception == null && Result.DataTable != null && Result.DataTable.Rows.Count > 0)
            {
                List<Lock> Locks = new List<Lock>();
                for (int i = 0; i < Result.DataTable.Rows.Count; i++)
                {
                    Lock Lock = new Lock();
                    Lock.LockID = Result.DataTable.Rows[i].Field<int>("LockId");
                    Lock.Category = Result.DataTable.Rows[i].Field<string>("Category");
                    Lock.Number = Result.DataTable.Rows[i].Field<int>("Number");
                    Lock.Port = Result.DataTable.Rows[i].Field<string>("Port");
                    Lock.Address = Result.DataTable.Rows[i].Field<int>("Address");
                    Lock.Relay = Result.DataTable.Rows[i].Field<int>("Relay");
                    Lock.Busy = Result.DataTable.Rows[i].Field<bool>("Busy");
                    Lock.Enabled = Result.DataTable.Rows[i].Field<bool>("Enabled");
                    List<SqlParameter> KeyParameters = new List<SqlParameter>();
                    KeyParameters.Add(new SqlParameter("@LockID", Lock.LockID));
                    CommandResult KeyResult = Database.Execute("GetKey", System.Data.CommandType.StoredProcedure, true, KeyParameters);

                    // Follows the same single-row rule as the category overload: only exactly one
                    // key row marks the lock busy.
                    if (KeyResult != null && KeyResult.Exception == null && KeyResult.DataTable != null && KeyResult.DataTable.Rows.Count == 1)
                    {
                        Lock.Date = Process.Date.Parse(KeyResult.DataTable.Rows[0].Field<string>("Date"));
                        Lock.Busy = true;
                    }
                    Locks.Add(Lock);
                }
                return Locks.ToArray();
            }
            return null;
        }
        public static Lock[] GetDelivredLocks(Database Database, Member Member, string Category = null , Salon Salon = null)
        {
            List<SqlParameter> Parameters = new List<SqlParameter>();
            if (Member!=null)
                Parameters.Add(new SqlParameter("@MemberID", Member.MemberId));
            if(Category!=null)
                Parameters.Add(new SqlParameter("@Category", Category));
            if(Salon!=null)
                Parameters.Add(new SqlParameter("@SalonID", Salon.SalonId));
            // An empty result gives null, not an empty array, whichever filters were sent.
            CommandResult Result = Database.Execute("GetDelivredLocks", System.Data.CommandType.StoredProcedure, true, Parameters);
            if (Result != null && Result.Exception == null && Result.DataTable != null && Result.DataTable.Rows.Count > 0)
            {
                List<Lock> Locks = new List<Lock>();
                for (int i = 0; i < Result.DataTable.Rows.Count; i++)
                {
                    Lock Lock = new Lock();
                    Lock.LockID = Result.DataTable.Rows[i].Field<int>("LockId");
                    Lock.Category = Result.DataTable.Rows[i].Field<string>("Category");
                    Lock.Number = Result.DataTable.Rows[i].Field<int>("Number");
                    Lock.Port = Result.DataTable.Rows[i].Field<string>("Port");
                    Lock.Address = Result.DataTable.Rows[i].Field<int>("Address");
                    Lock.Relay = Result.DataTable.Rows[i].Field<int>("Relay");
                    Lock.Busy = Result.DataTable.Rows[i].Field<bool>("Busy");
                    Lock.Enabled = Result.DataTable.Rows[i].Field<bool>("Enabled");
                    List<SqlParameter> KeyParameters = new List<SqlParameter>();
                    KeyParameters.Add(new SqlParameter("@LockID", Lock.LockID));
                    CommandResult KeyResult = Database.Execute("GetKey", System.Data.CommandType.StoredProcedure, true, KeyParameters);

                    if (KeyResult != null && KeyResult.Exception == null && KeyResult.DataTable != null && KeyResult.DataTable.Rows.Count == 1)
                    {
                        Lock.Date = Process.Date.Parse(KeyResult.DataTable.Rows[0].Field<string>("Date"));
                        Lock.Busy = true;
                    }
                    Locks.Add(Lock);
                }
                return Locks.ToArray();
            }
            return null;
        }
        /// <summary>
        /// Resolves the member tied to a lock in two steps: GetLockMember yields a MemberID, then
        /// Member.GetMemberById loads the member. Zero or several link rows give null without the
        /// second call.
        /// </summary>
        public static Member GetMember(Database Database, Lock Lock)
        {
            List<SqlParameter> Parameters = new List<SqlParameter>();
            Parameters.Add(new SqlParameter("@LockID", Lock.LockID));
            CommandResult Result = Database.Execute("GetLockMember", System.Data.CommandType.StoredProcedure, true, Parameters);
            if (Result != null && Result.Exception == null && Result.DataTable != null && Result.DataTable.Rows.Count == 1)
            {
                // MemberID must be a non-null int column, because Field<int> throws on a null
                // value.
                int MemberID = Result.DataTable.Rows[0].Field<int>("MemberID");
                return Member.GetMemberById(Database, MemberID);
            }
            return null;
        }
        /// <summary>
        /// Looks up by id through the same GetLocks procedure used for listing. Only a result of
        /// exactly one row builds a Lock, so a missing id gives null.
        /// </summary>
        public static Lock GetByID(Database Database, int LockID)
        {
            List<SqlParameter> Parameters = new List<SqlParameter>();
            Parameters.Add(new SqlParameter("@LockID", LockID));
            CommandResult Result = Database.Execute("GetLocks", System.Data.CommandType.StoredProcedure, true, Parameters);
            if (Result != null && Result.Exception == null && Result.DataTable != null && Result.DataTable.Rows.Count == 1)
            {
                Lock Lock = new Lock();
                Lock.LockID = Result.DataTable.Rows[0].Field<int>("LockId");
                Lock.Category = Result.DataTable.Rows[0].Field<string>("Category");
                Lock.Number = Result.DataTable.Rows[0].Field<int>("Number");
                Lock.Port = Result.DataTable.Rows[0].Field<string>("Port");
                Lock.Address = Result.DataTable.Rows[0].Field<int>("Address");
                Lock.Relay = Result.DataTable.Rows[0].Field<int>("Relay");
                Lock.Busy = Result.DataTable.Rows[0].Field<bool>("Busy");
                Lock.Enabled = Result.DataTable.Rows[0].Field<bool>("Enabled");
                List<SqlParameter> KeyParameters = new List<SqlParameter>();
                KeyParameters.Add(new SqlParameter("@LockID", Lock.LockID));
                CommandResult KeyResult = Database.Execute("GetKey", System.Data.CommandType.StoredProcedure, true, KeyParameters);

                // As in the list methods, a key lookup that returns exactly one row overrides the
                // stored Busy flag.
                if (KeyResult != null && KeyResult.Exception == null && KeyResult.DataTable != null && KeyResult.DataTable.Rows.Count == 1)
                {
                    Lock.Date = Process.Date.Parse(KeyResult.DataTable.Rows[0].Field<string>("Date"));
                    Lock.Busy = true;
                }
                return Lock;
            }
            return null;
        }
        /// <summary>
        /// Selects by the pair of number and category. As with GetByID, zero or several matching
        /// rows give null, so a duplicated pair is never returned.
        /// </summary>
        public static Lock GetByNumberAndCategory(Database Database, int Number, string Category)
        {
            List<SqlParameter> Parameters = new List<SqlParameter>();
            Parameters.Add(new SqlParameter("@Number", Number));
            Parameters.Add(new SqlParameter("@Category", Category));
            CommandResult Result = Database.Execute("GetLocks", System.Data.CommandType.StoredProcedure, true, Parameters);
            if (Result != null && Result.Exception == null && Result.DataTable != null && Result.DataTable.Rows.Count == 1)
            {
                Lock Lock = new Lock();
                Lock.LockID = Result.DataTable.Rows[0].Field<int>("LockId");
                Lock.Category = Result.DataTable.Rows[0].Field<string>("Category");
                Lock.Number = Result.DataTable.Rows[0].Field<int>("Number");
                Lock.Port = Result.DataTable.Rows[0].Field<string>("Port");
                Lock.Address = Result.DataTable.Rows[0].Field<int>("Address");
                Lock.Relay = Result.DataTable.Rows[0].Field<int>("Relay");
                Lock.Busy = Result.DataTable.Rows[0].Field<bool>("Busy");
                Lock.Enabled = Result.DataTable.Rows[0].Field<bool>("Enabled");
                List<SqlParameter> KeyParameters = new List<SqlParameter>();
                KeyParameters.Add(new SqlParameter("@LockID", Lock.LockID));
                CommandResult KeyResult = Database.Execute("GetKey", System.Data.CommandType.StoredProcedure, true, KeyParameters);

                if (KeyResult != null && KeyResult.Exception == null && KeyResult.DataTable != null && KeyResult.DataTable.Rows.Count == 1)
                {
                    Lock.Date = Process.Date.Parse(KeyResult.DataTable.Rows[0].Field<string>("Date"));
                    Lock.Busy = true;
                }
                return Lock;
            }
            return null;
        }
        /// <summary>
        /// An instance method that uses this.LockID. Each SalonID row triggers its own
        /// Salon.GetById call, and the result is added as returned, in row order. No rows or a
        /// failed query give null.
        /// </summary>
        public Salon[] GetSalons(Database Database)
        {
            List<SqlParameter> Parameters = new List<SqlParameter>();
            Parameters.Add(new SqlParameter("@LockID", this.LockID));
            CommandResult Result = Database.Execute("GetLockSalons", System.Data.CommandType.StoredProcedure, true, Parameters);
            if (Result != null && Result.Exception == null && Result.DataTable != null && Result.DataTable.Rows.Count > 0)
            {
                List<Salon> Salons = new List<Salon>();
                for (int i = 0; i < Result.DataTable.Rows.Count; i++)
                {
                    int SalonID = Result.DataTable.Rows[i].Field<int>("SalonID");
                    // Makes one database round trip per linked salon, so 5 links cost 6 procedure
                    // calls in total.
                    Salon Salon = Salon.GetById(Database, SalonID);
                    Salons.Add(Salon);
                }
                return Salons.ToArray();
            }
            return null;
        }
        /// <summary>
        /// Deletes the lock row, then clears its salon links only when the delete reported no
        /// exception; a failed delete skips the clear call.
        /// </summary>
        public static Exception Remove(Database Database, Lock Lock)
        {
            List<SqlParameter> Parameters = new List<SqlParameter>();
            Parameters.Add(new SqlParameter("@LockID", Lock.LockID));
            CommandResult Result = Database.Execute("DeleteLock", System.Data.CommandType.StoredProcedure, false, Parameters);
            if (Result != null && Result.Exception == null)
                Lock.ClearLockSalons(Database);
            return Result != null ? Result.Exception : null;
        }
        /// <summary>
        /// The result of ClearLockSalons is discarded, so callers cannot tell whether the call
        /// succeeded.
        /// </summary>
        public void ClearLockSalons(Database Database)
        {
            List<SqlParameter> Parameters = new List<SqlParameter>();
            Parameters.Add(new SqlParameter("@LockID", this.LockID));
            Database.Execute("ClearLockSalons", System.Data.CommandType.StoredProcedure, true, Parameters);
        }
        /// <summary>
        /// Builds a multi-line summary, with \r\n separators, of category, number, port and relay,
        /// followed by a last line chosen by Busy; LockID and Address are not included.
        /// </summary>
        public override string ToString()
        {
           
                string output = "";

                output += "دسته : " + Category;
                output += "\r\nشماره قفل : " + Number.ToString();
                output += "\r\nشماره پورت : " + Port;
                output += "\r\nشماره رله : " + Relay.ToString();
                // The final line switches on Busy, which the read methods may have forced to true
                // from the key lookup.
                output += "\r\n" + (this.Busy ? "تحویل از عضو" : "تحویل به عضو");

                return output;

        }
    }
}
