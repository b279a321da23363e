/*
 * Records lock deliveries to and from members and queries the delivery history, each through one
 * stored procedure. The two delivery methods send member, lock, date and time, return the result's
 * Exception and pass the new history row's id out through the out parameter. GetLocksHistories
 * builds a filter list for GetLockHistories and returns the resulting table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

using Process;

namespace Log
{
    public class LockHistory
    {

        // STATIC METHODS
        public static Exception DeliveryLockToMember(Database Database, Member Member, Lock Lock, 
            Date Date, Time Time, out int ID)
        {
            // Date and Time are sent as their string forms; a null Date or Time throws before the
            // call.
            List<SqlParameter> l = new List<SqlParameter>();
            l.Add(new SqlParameter("@MemberId", Member.MemberId));
            l.Add(new SqlParameter("@LockID", Lock.LockID));
            l.Add(new SqlParameter("@Date", Date.ToString()));
            l.Add(new SqlParameter("@Time", Time.ToString()));

            CommandResult r = Database.Execute("DeliveryLockToMember", CommandType.StoredProcedure, true, l);
            // ID is assigned on every path, as out requires: the decimal LockHistoryID from a
            // single returned row, else 0. A 0 ID therefore covers both errors and unexpected row
            // counts.
            if (r != null && r.Exception == null 
                && r.DataTable != null && r.DataTable.Rows.Count == 1)
                ID = (int)r.DataTable.Rows[0].Field<decimal>("LockHistoryID");
            else
                ID = 0;

            return r != null ? r.Exception : null;      // Return exception
        }
        /// <summary>
        /// Same as DeliveryLockToMember except for the procedure name.
        /// </summary>
        public static Exception DeliveryLockFromMember(Database Database, Member Member, Lock Lock, 
            Date Date, Time Time,
            out int ID)
        {
            List<SqlParameter> l = new List<SqlParameter>();
            l.Add(new SqlParameter("@MemberId", Member.MemberId));
            l.Add(new SqlParameter("@LockID", Lock.LockID));
            l.Add(new SqlParameter("@Date", Date.ToString()));
            l.Add(new SqlParameter("@Time", Time.ToString()));

            CommandResult r = Database.Execute("DeliveryLockFromMember", CommandType.StoredProcedure, true, l);
            if (r != null && r.Exception == null
                && r.DataTable != null && r.DataTable.Rows.Count == 1)
                ID = (int)r.DataTable.Rows[0].Field<decimal>("LockHistoryID");
            else
                ID = 0;

            return r != null ? r.Exception : null;      // Return exception
        }
        public static DataTable GetLocksHistories(Database Database, string CardID = null, string FirstName = null, string LastName = null, Gender Gender = null, string Category = null, Lock Lock = null, Delivery_Type Type = Delivery_Type.All,
            string StartDate = null, string LastDate = null, int HoursFrom = -1, int HoursTo = -1, bool? Busy = null)
        {
            List<SqlParameter> l = new List<SqlParameter>();
            // CardID, FirstName, LastName, Category, StartDate and LastDate are always added, even
            // when null, while Busy, Gender and Lock are added only when given.
            l.Add(new SqlParameter("@CardID", CardID));
            l.Add(new SqlParameter("@FirstName", FirstName));
            l.Add(new SqlParameter("@LastName", LastName));
            if (Busy != null)
                l.Add(new SqlParameter("@Busy", Busy));
            if (Gender != null)
                l.Add(new SqlParameter("@Gender", Gender.ToBoolean()));
            l.Add(new SqlParameter("@Category", Category));
            if (Lock != null)
                l.Add(new SqlParameter("@LockID", Lock.LockID));
            // Delivery_Type.All sends no @Type; FromMember sends true and ToMember sends false.
            if (Type == Delivery_Type.FromMember)
                l.Add(new SqlParameter("@Type", true));
            else if (Type == Delivery_Type.ToMember)
                l.Add(new SqlParameter("@Type", false));
            l.Add(new SqlParameter("@StartDate", StartDate));
            l.Add(new SqlParameter("@LastDate", LastDate));

            // -1 means no hour bound. HoursFrom 8 becomes Time(8, 0, 0) and HoursTo 17 becomes
            // Time(17, 59, 59), both sent as text.
            if (HoursFrom != -1)
            {
                l.Add(new SqlParameter("@HoursFrom", new Time(HoursFrom, 0, 0).ToString()));
            }

            if (HoursTo != -1)
            {
                l.Add(new SqlParameter("@HoursTo", new Time(HoursTo, 59, 59).ToString()));
            }

            CommandResult r = Database.Execute("GetLockHistories", CommandType.StoredProcedure, true, l);
            // Only the table is returned; the Exception in the result is not passed on.
            return r != null ? r.DataTable : null;
        }

    }
}
